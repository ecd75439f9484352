/*
 * Checks the downloaded package against the SHA-1 recorded for the latest release. The checks live
 * in the validators it exposes: first that the temporary package file exists, then that its hash
 * matches. Consume itself returns the state untouched.
 */
using System.Collections.Generic;
using Quarivel.Shared;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;

namespace Quarivel.Updater.Operations
{
    internal class VerifyNupkgChecksumOperation : Operation<PerformUpdateAppState>
    {
        protected override IEnumerable<IStateValidator<PerformUpdateAppState>> Validators => _validators;

        /// <summary>
        /// Static and shared by every instance; the existence check is listed first because the
        /// checksum check opens the file.
        /// </summary>
        readonly static IStateValidator<PerformUpdateAppState>[] _validators =
        {
            new FilesExistStateValidator<PerformUpdateAppState>(st => st.NupkgTempFilePath),
            new StateValidator<PerformUpdateAppState>
            (
                st => _ChecksumMatches(st, _GetNupkgChecksum(st)),
                _GetChecksumFailureMessage
            )
        };

        public override PerformUpdateAppState Consume(PerformUpdateAppState state)
        {
            return state;
        }

        public override string GetMessage(PerformUpdateAppState state)
        {
            return $"Verifying checksum of {state.NupkgTempFilePath}";
        }

        private static string _GetNupkgChecksum(PerformUpdateAppState state)
        {
            return Encryption.CalculateSHA1(state.NupkgTempFilePath);
        }

        private static bool _ChecksumMatches(PerformUpdateAppState state, string checksum)
        {
            // The comparison is ordinal and case-sensitive, so the release SHA1 must be uppercase
            // hex without dashes, as Encryption produces.
            return string.Equals(state.Releases.Latest.SHA1, checksum);
        }

        private static string _GetChecksumFailureMessage(PerformUpdateAppState state)
        {
            return $"Unable to complete update, invalid checksum of {state.NupkgTempFilePath}";
        }
    }
}
