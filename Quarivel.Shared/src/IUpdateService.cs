using System.ServiceModel;

namespace Quarivel.Shared
{
    /// <summary>
    /// The contract of the Quarivel service (machine installs), which runs the updater for an app.
    /// </summary>
    [ServiceContract]
    public interface IUpdateService
    {
        [OperationContract]
        void RunUpdater(string releaseManifestUrl, string appName, string installDirectoryPath, string company, string product, string bootstrapExeUrl);
    }
}
