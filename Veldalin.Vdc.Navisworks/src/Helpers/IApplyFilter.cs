/*
 * Subscriber contract that is handed a Filter to apply.
 */
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IApplyFilter : ISubscriber {
        void ApplyFilter(Filter filter);
    }
}
