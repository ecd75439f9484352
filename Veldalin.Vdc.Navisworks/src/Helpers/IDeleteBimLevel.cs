/*
 * Subscriber contract that deletes a BIM level identified only by its id.
 */
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IDeleteBimLevel : ISubscriber {
        void DeleteBimLevel(long levelId);
    }
}
