/*
 * Brings the latest release's nupkg into the temp folder. The validator first checks that NupkgUrl
 * is a local or remote location. Consume then downloads or copies it to NupkgTempFilePath, whose
 * file name is the last segment of NupkgUrl, so later steps find it there.
 */
using System.Collections.Generic;
using System.Linq;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Updates.Helpers;
using Quarivel.Shared.Validation;

namespace Quarivel.Updater.Operations
{
    class FetchNupkgOperation : Operation<PerformUpdateAppState>
    {
        protected override IEnumerable<IStateValidator<PerformUpdateAppState>> Validators => _validators;

        static readonly IStateValidator<PerformUpdateAppState>[] _validators = new IStateValidator<PerformUpdateAppState>[]
        {
            new LocalOrRemoteLocationStateValidator<PerformUpdateAppState>(state => state.NupkgUrl),
        };

        public override PerformUpdateAppState Consume(PerformUpdateAppState state)
        {
            state.NupkgUrl.DownloadOrCopy(state.NupkgTempFilePath);

            return state;
        }

        public override string GetMessage(PerformUpdateAppState state) => $"Fetching nupkg file from {state.NupkgUrl} to {state.NupkgTempFilePath}";
    }
}
