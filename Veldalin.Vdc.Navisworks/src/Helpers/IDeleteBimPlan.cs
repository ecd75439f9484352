/*
 * Subscriber contract that deletes a BIM plan identified only by its id.
 */
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IDeleteBimPlan : ISubscriber {
        void DeleteBimPlan(long bimPlanId);
    }
}
