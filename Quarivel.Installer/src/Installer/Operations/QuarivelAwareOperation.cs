/*
 * Installer variant of the shared aware step: Consume alerts the executables in the install
 * directory, blocking, and passes the verb "install" obtained from GetVerb.
 */
using Quarivel.Shared.Helpers;
using Quarivel.Installer.States;

namespace Quarivel.Installer.Operations
{
    public class QuarivelAwareOperation<TState> : Shared.Operations.QuarivelAwareOperation<TState>
        where TState : InstallerState
    {
        public override string GetVerb()
        {
            return "install";
        }

        public override TState Consume(TState state)
        {
            var verb = GetVerb();
            QuarivelAware.AlertAwareExecutablesBlocking(state.GetInstallDirPath(), verb);
            return state;
        }
    }
}
