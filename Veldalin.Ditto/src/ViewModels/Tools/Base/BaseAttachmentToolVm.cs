using Veldalin.Ditto.Properties;

namespace Veldalin.Ditto.ViewModels.Tools.Base
{
    /// <summary>
    /// Base view model for tools that can have associated files
    /// </summary>
    public abstract class BaseAttachmentToolVm : BaseToolVm
    {
        public BaseAttachmentToolVm()
        {
            // The attachments option defaults to selected, but the option is disabled until the
            // tool itself is selected.
            AttachmentOptionVm = new OptionVm(Resources.IncludeAttachments, true);
            Options.Add(AttachmentOptionVm);
        }

        public OptionVm AttachmentOptionVm { get; private set; }
    }
}
