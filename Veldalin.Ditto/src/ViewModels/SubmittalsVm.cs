/*
 * Defines the submittals tool, whose display name also names its folder and whose engine name is
 * matched against the project's permitted tools.
 */
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.ViewModels.Tools.Base;

namespace Veldalin.Ditto.ViewModels
{
    public class SubmittalsVm : BaseAttachmentToolVm
    {
        #region Constructor
        public SubmittalsVm()
        {
            Name = Resources.Submittals;
            ToolDirectory = Name;
            ToolEngineName = "submittal_log";
            ToolTypeId = 23;
        }
        #endregion
    }
}
