/*
 * Client for the update service over a local named pipe. The constructor builds the endpoint from
 * the IUpdateService contract, a default NetNamedPipeBinding and an address under
 * Constants.ServiceBaseUri, then stores the update arguments. RunUpdater forwards all six in one
 * service call. The caller owns the client and closes it as with any ClientBase.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Quarivel.Shared
{
    // wraps the ClientBase to control its initial creation
    internal class ServiceClient : ClientBase<IUpdateService>
    {
        private readonly string _releaseManifestUrl;
        private readonly string _appName;
        private readonly string _installDirectoryPath;
        private readonly string _company;
        private readonly string _product;
        private readonly string _bootstrapExeUrl;

        /// <summary>
        /// The endpoint comes from static helpers because base constructor arguments are evaluated
        /// before any field is assigned.
        /// </summary>
        public ServiceClient
        (
            string endpoint,
            string releaseManifestUrl,
            string appName,
            string installDirectoryPath,
            string company,
            string product,
            string bootstrapExeUrl
        ) : base (_GetServiceEndpoint(endpoint))
        {
            _releaseManifestUrl = releaseManifestUrl;
            _appName = appName;
            _installDirectoryPath = installDirectoryPath;
            _company = company;
            _product = product;
            _bootstrapExeUrl = bootstrapExeUrl;
        }

        public void RunUpdater()
        {
            // ClientBase creates the channel on first use, so pipe connection failures appear at
            // this call, not in the constructor.
            Channel.RunUpdater(_releaseManifestUrl, _appName, _installDirectoryPath, _company, _product, _bootstrapExeUrl);
        }

        private static ServiceEndpoint _GetServiceEndpoint(string endpoint)
        {
            return new ServiceEndpoint(ContractDescription.GetContract(typeof(IUpdateService)), new NetNamedPipeBinding(), _GetEndpointAddress(endpoint));
        }

        private static EndpointAddress _GetEndpointAddress(string endpoint)
        {
            return new EndpointAddress(Constants.ServiceBaseUri + endpoint);
        }
    }
}
