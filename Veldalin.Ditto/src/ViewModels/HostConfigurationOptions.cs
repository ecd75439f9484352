/*
 * Holds one endpoint as a bindable protocol, host and port. Every setter goes through SetProperty,
 * so values assigned in code, such as presets, reach bound views.
 */
namespace Veldalin.Ditto.ViewModels
{
    public class HostConfigurationOptions : BaseVm
    {
        private string _host;
        /// <summary>
        /// These defaults are always overwritten, because the constructor assigns all three values
        /// through the setters.
        /// </summary>
        private string _protocol = "https";
        private int _port = 443;

        public HostConfigurationOptions(string protocol, string host, int port)
        {
            Protocol = protocol;
            Host = host;
            Port = port;
        }

        public string Protocol
        {
            get => _protocol;
            set => SetProperty(ref _protocol, value);
        }

        public int Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        public string Host
        {
            get => _host;
            set => SetProperty(ref _host, value);
        }
    }
}
