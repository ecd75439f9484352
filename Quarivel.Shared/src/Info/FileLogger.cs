namespace Quarivel.Shared.Info
{
    /// <summary>
    /// Writes operation infos to the install's local log and to the system log, through OperationInfoFileLogger.
    /// An empty local path means there is no local log yet (before an install).
    /// </summary>
    public class FileLogger
    {
        private readonly OperationInfoFileLogger _localLogger;
        private readonly OperationInfoFileLogger _systemLogger;

        public FileLogger(string localLogFilePath, string systemLogFilePath)
        {
            _localLogger = string.IsNullOrEmpty(localLogFilePath) ? null : new OperationInfoFileLogger(localLogFilePath);
            _systemLogger = new OperationInfoFileLogger(systemLogFilePath);
        }

        public void All(OperationInfoBase info)
        {
            _localLogger?.Log(info);
            System(info);
        }

        public void System(OperationInfoBase info)
        {
            _systemLogger.Log(info);
        }
    }
}
