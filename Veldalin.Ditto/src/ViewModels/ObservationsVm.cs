/*
 * Defines the observations tool; its display name is also its folder, and its engine name is
 * matched against permitted tool names.
 */
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.ViewModels.Tools.Base;

namespace Veldalin.Ditto.ViewModels
{
    public class ObservationsVm : BaseAttachmentToolVm
    {
        public ObservationsVm()
        {
            Name = Resources.Observations;
            ToolDirectory = Name;
            ToolEngineName = "observations";
            ToolTypeId = 13;
        }
    }
}
