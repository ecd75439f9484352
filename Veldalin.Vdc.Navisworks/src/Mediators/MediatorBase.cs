/*
 * Gives every mediator one way to report exceptions through the global logger, and drops the
 * report once a caller's failure count reaches five.
 */
using Veldalin.Vdc.Utilities.Logging;
using System;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public abstract class MediatorBase
    {
        private const int MaxLogFails = 5;

        protected void LogMediatorException(Exception e, int failedAttempts = 0)
        {
            if (failedAttempts >= MaxLogFails)
            {
                return;
            }

            LogHelper.Log.Error("Mediator exception:",e);
        }
    }
}
