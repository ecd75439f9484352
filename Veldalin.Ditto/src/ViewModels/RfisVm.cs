/*
 * Defines the RFI tool; the display name doubles as its folder and the engine name matches
 * permitted tools.
 */
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.ViewModels.Tools.Base;

namespace Veldalin.Ditto.ViewModels
{
    public class RfisVm : BaseAttachmentToolVm
    {
        public RfisVm()
        {
            Name = Resources.RFIs;
            ToolDirectory = Name;
            ToolEngineName = "rfi";
            ToolTypeId = 19;
        }
    }
}
