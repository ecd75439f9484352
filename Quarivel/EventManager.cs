using System;
using System.Collections.Generic;
using System.Linq;
using Quarivel.Events;

namespace Quarivel
{
    /// <summary>
    /// Answers the verb the installer or updater started the app with (its first argument). Install, update and
    /// uninstall end the process once answered, so a blocking installer goes on; firstrun lets the app start.
    /// </summary>
    public static class EventManager
    {
        public static void HandleEvents(params QuarivelEvent[] events)
        {
            var handledEvent = FindEvent(Environment.GetCommandLineArgs().Skip(1), events);
            if (handledEvent != null && handledEvent.ExitsAfterHandling)
            {
                Environment.Exit(0);
            }
        }

        internal static QuarivelEvent FindEvent(IEnumerable<string> args, IEnumerable<QuarivelEvent> events)
        {
            var verb = args.FirstOrDefault();
            return events.FirstOrDefault(quarivelEvent => string.Equals(quarivelEvent.Verb, verb, StringComparison.OrdinalIgnoreCase));
        }
    }
}
