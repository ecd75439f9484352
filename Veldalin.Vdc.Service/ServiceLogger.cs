using System;
using Veldalin.Vdc.Pipes.Services;
using Veldalin.Vdc.Utilities.Logging;

namespace Veldalin.Vdc.Service
{
    /// <summary>
    /// The service's own log: the same shared log file that LogService writes for the plug-ins,
    /// under the service's project name.
    /// </summary>
    internal class ServiceLogger : IVeldalinLogger
    {
        private readonly LogService _log = new LogService();

        public void Debug(string message) => _log.Debug(LogHelper.Project.VDCSVC, message);

        public void Information(string message) => _log.Information(LogHelper.Project.VDCSVC, message);

        public void Verbose(string message) => _log.Verbose(LogHelper.Project.VDCSVC, message);

        public void Error(Exception exception, string message) => Error(message, exception);

        public void Error(string message, Exception exception = null) =>
            _log.Error(LogHelper.Project.VDCSVC, LogHelper.FormatMessage(message, exception));
    }
}
