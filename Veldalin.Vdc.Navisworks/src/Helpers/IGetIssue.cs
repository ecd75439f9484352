/*
 * Subscriber contract with a parameterless request to get an issue, carrying no identifier.
 */
namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IGetIssue : ISubscriber {
        void GetIssue();
    }
}
