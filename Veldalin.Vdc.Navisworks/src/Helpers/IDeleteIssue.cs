/*
 * Subscriber contract that receives a whole coordination issue object to delete.
 */
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IDeleteIssue : ISubscriber {
        void DeleteIssue(CoordinationIssue issue);
    }
}
