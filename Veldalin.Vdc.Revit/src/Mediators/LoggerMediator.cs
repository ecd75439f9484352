/*
 * Sends log messages at four levels to the log service, opening a new pipe for each message. Each
 * public method wraps one service call in a lambda and hands it to Log, which controls the pipe's
 * lifetime. Every message is tagged with the REVIT project. An exception while logging is passed
 * to HandleException only if the VDC service connectivity check succeeds; otherwise it is dropped.
 */
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.LogService;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using System;
using LogHelper = Veldalin.Vdc.Utilities.Logging.LogHelper;

namespace Veldalin.Vdc.Revit.Mediators
{
    public class LoggerMediator : MediatorBase, IVeldalinLogger
    {
        private readonly LogHelper.Project project = LogHelper.Project.REVIT;

        public void Error(
            string message,
            Exception exception = null)
        {
            // The message and any exception are combined by LogHelper.FormatMessage before they
            // are sent.
            Log(
                (serviceClient, msg) => serviceClient.Error(project, msg),
                LogHelper.FormatMessage(
                    message,
                    exception));
        }

        /// <summary>
        /// Overload taking the same arguments in the opposite order; it forwards to Error(message,
        /// exception).
        /// </summary>
        public void Error(
            Exception exception,
            string message)
        {
            Error(message, exception);
        }

        public void Debug(string message)
        {
            Log((serviceClient, msg) => serviceClient.Debug(project, msg),
                message);
        }

        public void Information(string message)
        {
            Log((serviceClient, msg) => serviceClient.Information(project, msg),
                message);
        }

        public void Verbose(string message)
        {
            Log((serviceClient, msg) => serviceClient.Verbose(project, msg),
                message);
        }

        /// <summary>
        /// Runs one service call on a fresh pipe. Callers supply only which method to call.
        /// </summary>
        private void Log(
            Action<LogServiceClient, string> log,
            string message)
        {
            LogServiceClient serviceClient = null;

            try
            {
                serviceClient = PipeFactory.CreateLogPipe();

                log.Invoke(
                    serviceClient,
                    message);
            }
            catch (Exception e)
            {
                if (ConnectivityChecks.VdcService())
                {
                    HandleException(e);
                }
            }
            finally
            {
                // serviceClient is still null here when CreateLogPipe threw, and that null is
                // passed to EnsureClose.
                PipeFactory.EnsureClose(serviceClient);
            }
        }
    }
}
