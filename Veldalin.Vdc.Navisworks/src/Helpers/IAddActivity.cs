/*
 * Subscriber contract that receives one Veldalin API activity object to add.
 */
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IAddActivity : ISubscriber {
        void AddActivity(VeldalinActivity activity);
    }
}
