/*
 * Implements the logger interface by sending each message to the log service over a new pipe,
 * which is closed after the call. The constructor registers this instance as the global LogHelper
 * logger. As a result, mediator errors reported through MediatorBase come back into this class.
 */
using System;
using Veldalin.Vdc.Navisworks.LogService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class LoggerMediator : MediatorBase, IVeldalinLogger
    { 
        private const LogHelper.Project Project = LogHelper.Project.NAVIS;

        /// <summary>
        /// Failures in a row: reporting a failure logs through this same logger, so the count is
        /// kept here, where that nested call sees it, and cleared by the next message sent.
        /// </summary>
        private int _failedAttempts;

        public LoggerMediator()
        {
            try
            {
                LogHelper.SetLog(this);
            }
            catch (Exception e)
            {
                BugsnagHelper.Error(e);
            }
        }

        public void Debug(string message)
        {
            Log((serviceClient, msg) => serviceClient.Debug(Project, msg), message);
        }

        public void Error(Exception e, string message)
        {
            // Only swaps the argument order to reach the overload below.
            Error(message,e);
        }

        public void Error(string message, Exception exception = null)
        {
            // Only errors are combined with their exception; the other levels send the message as
            // given.
            Log((serviceClient, msg) => serviceClient.Error(Project, msg), LogHelper.FormatMessage(message, exception));
        }

        public void Information(string message)
        {
            Log((serviceClient, msg) => serviceClient.Information(Project, msg), message);
        }

        public void Verbose(string message)
        {
            Log((serviceClient, msg) => serviceClient.Verbose(Project, msg), message);
        }


        private void Log(Action<LogServiceClient, string> log, string message)
        {
            LogServiceClient serviceClient = null;

            try
            {

                serviceClient = PipeFactory.CreateLogPipe();
                log(serviceClient, message);
                _failedAttempts = 0;
            }
            catch (Exception e)
            {
                // Failures are reported only when ConnectivityChecks.VdcService() returns true.
                if (ConnectivityChecks.VdcService())
                {
                    // The report calls Error on this logger again, and each nested failure raises
                    // the count. Counts 1 to 4 are reported, and at 5 MediatorBase drops the
                    // report, which ends the chain.
                    LogMediatorException(e, ++_failedAttempts);
                }
            }
            finally
            {
                PipeFactory.EnsureClose(serviceClient);
            }
        }
    }
}
