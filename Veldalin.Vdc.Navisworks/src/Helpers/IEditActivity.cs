/*
 * Subscriber contract that receives one Veldalin API activity object to edit.
 */
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IEditActivity : ISubscriber {
        void EditActivity(VeldalinActivity activity);
    }
}
