/*
 * Flag values matching the Win32 SetThreadExecutionState constants, which can be combined because
 * the enum is marked Flags.
 */
using System;

namespace Veldalin.Ditto.Helpers
{
    [FlagsAttribute]
    public enum ExecutionState : uint
    {
        ES_AWAYMODE_REQUIRED = 0x00000040,
        ES_CONTINUOUS = 0x80000000,
        ES_DISPLAY_REQUIRED = 0x00000002,
        ES_SYSTEM_REQUIRED = 0x00000001
    }
}
