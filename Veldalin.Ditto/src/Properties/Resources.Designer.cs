using System.Globalization;
using System.Resources;

namespace Veldalin.Ditto.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx (written by hand; the SDK build does not run the resx designer).
    /// </summary>
    public partial class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("Veldalin.Ditto.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string AppName => ResourceManager.GetString(nameof(AppName), Culture);
        public static string Bids => ResourceManager.GetString(nameof(Bids), Culture);
        public static string Cancel => ResourceManager.GetString(nameof(Cancel), Culture);
        public static string CancelBeforeClosingInfo => ResourceManager.GetString(nameof(CancelBeforeClosingInfo), Culture);
        public static string CancelBeforeLogoffInfo => ResourceManager.GetString(nameof(CancelBeforeLogoffInfo), Culture);
        public static string CancelConfirmation => ResourceManager.GetString(nameof(CancelConfirmation), Culture);
        public static string CancelExtractTitle => ResourceManager.GetString(nameof(CancelExtractTitle), Culture);
        public static string CancelInProgress => ResourceManager.GetString(nameof(CancelInProgress), Culture);
        public static string ChangeEvents => ResourceManager.GetString(nameof(ChangeEvents), Culture);
        public static string ChangeOrderPackage => ResourceManager.GetString(nameof(ChangeOrderPackage), Culture);
        public static string ChangeOrderRequests => ResourceManager.GetString(nameof(ChangeOrderRequests), Culture);
        public static string Closing => ResourceManager.GetString(nameof(Closing), Culture);
        public static string CustomTool => ResourceManager.GetString(nameof(CustomTool), Culture);
        public static string DailyLog => ResourceManager.GetString(nameof(DailyLog), Culture);
        public static string Documents => ResourceManager.GetString(nameof(Documents), Culture);
        public static string DownloadingFilesFor => ResourceManager.GetString(nameof(DownloadingFilesFor), Culture);
        public static string Drawings => ResourceManager.GetString(nameof(Drawings), Culture);
        public static string Emails => ResourceManager.GetString(nameof(Emails), Culture);
        public static string Error => ResourceManager.GetString(nameof(Error), Culture);
        public static string ErrorDownloadingFile2 => ResourceManager.GetString(nameof(ErrorDownloadingFile2), Culture);
        public static string ErrorLoadingLoginPage => ResourceManager.GetString(nameof(ErrorLoadingLoginPage), Culture);
        public static string ErrorObtainingTemplates2 => ResourceManager.GetString(nameof(ErrorObtainingTemplates2), Culture);
        public static string ErrorProcessingAlbums => ResourceManager.GetString(nameof(ErrorProcessingAlbums), Culture);
        public static string ErrorProcessingDocuments => ResourceManager.GetString(nameof(ErrorProcessingDocuments), Culture);
        public static string ErrorProcessingForms => ResourceManager.GetString(nameof(ErrorProcessingForms), Culture);
        public static string ErrorProcessingSpecifications => ResourceManager.GetString(nameof(ErrorProcessingSpecifications), Culture);
        public static string ExitConfirmation => ResourceManager.GetString(nameof(ExitConfirmation), Culture);
        public static string Forms => ResourceManager.GetString(nameof(Forms), Culture);
        public static string IOError => ResourceManager.GetString(nameof(IOError), Culture);
        public static string Incidents => ResourceManager.GetString(nameof(Incidents), Culture);
        public static string IncludeAllRevisions => ResourceManager.GetString(nameof(IncludeAllRevisions), Culture);
        public static string IncludeAttachments => ResourceManager.GetString(nameof(IncludeAttachments), Culture);
        public static string InitializationError1 => ResourceManager.GetString(nameof(InitializationError1), Culture);
        public static string InitializationError2 => ResourceManager.GetString(nameof(InitializationError2), Culture);
        public static string Inspections => ResourceManager.GetString(nameof(Inspections), Culture);
        public static string Instructions => ResourceManager.GetString(nameof(Instructions), Culture);
        public static string IoFileError => ResourceManager.GetString(nameof(IoFileError), Culture);
        public static string LessThanMinute => ResourceManager.GetString(nameof(LessThanMinute), Culture);
        public static string Meetings => ResourceManager.GetString(nameof(Meetings), Culture);
        public static string NoWriteAccess => ResourceManager.GetString(nameof(NoWriteAccess), Culture);
        public static string Observations => ResourceManager.GetString(nameof(Observations), Culture);
        public static string OpenFolder => ResourceManager.GetString(nameof(OpenFolder), Culture);
        public static string Photos => ResourceManager.GetString(nameof(Photos), Culture);
        public static string PotentialChangeOrders => ResourceManager.GetString(nameof(PotentialChangeOrders), Culture);
        public static string PrimeContract => ResourceManager.GetString(nameof(PrimeContract), Culture);
        public static string ProcessingCanceled => ResourceManager.GetString(nameof(ProcessingCanceled), Culture);
        public static string ProcessingCompleted => ResourceManager.GetString(nameof(ProcessingCompleted), Culture);
        public static string ProcessingCompletedWithErrors => ResourceManager.GetString(nameof(ProcessingCompletedWithErrors), Culture);
        public static string ProcessingStopped => ResourceManager.GetString(nameof(ProcessingStopped), Culture);
        public static string Progress => ResourceManager.GetString(nameof(Progress), Culture);
        public static string PunchList => ResourceManager.GetString(nameof(PunchList), Culture);
        public static string PurchaseOrders => ResourceManager.GetString(nameof(PurchaseOrders), Culture);
        public static string RFIs => ResourceManager.GetString(nameof(RFIs), Culture);
        public static string RFQs => ResourceManager.GetString(nameof(RFQs), Culture);
        public static string ReleaseNotes => ResourceManager.GetString(nameof(ReleaseNotes), Culture);
        public static string RetryFailedFileDownloads => ResourceManager.GetString(nameof(RetryFailedFileDownloads), Culture);
        public static string Specifications => ResourceManager.GetString(nameof(Specifications), Culture);
        public static string Subcontracts => ResourceManager.GetString(nameof(Subcontracts), Culture);
        public static string Submittals => ResourceManager.GetString(nameof(Submittals), Culture);
        public static string Transmittals => ResourceManager.GetString(nameof(Transmittals), Culture);
        public static string VeldalinExtractsAlert => ResourceManager.GetString(nameof(VeldalinExtractsAlert), Culture);
        public static string WaitingForRateLimitExpiry => ResourceManager.GetString(nameof(WaitingForRateLimitExpiry), Culture);
    }
}
