/*
 * Gives every mediator one shared way to record a caught exception: an error entry through
 * LogHelper.Log under a fixed prefix.
 */
using Veldalin.Vdc.Utilities.Logging;
using System;

namespace Veldalin.Vdc.Revit.Mediators
{
    public abstract class MediatorBase
    {
        protected void HandleException(Exception e)
        {
            LogHelper.Log.Error("Mediator exception:", e);
        }
    }
}
