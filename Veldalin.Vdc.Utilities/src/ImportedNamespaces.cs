// The namespaces of this assembly that callers import (VeldalinObservation here, 007's mediators,
// view models and exporter) and whose members no file uses: one empty type each makes them exist.
namespace Veldalin.Vdc.Utilities.Extensions { internal static class NamespaceMarker { } }
namespace Veldalin.Vdc.Utilities.Constants { internal static class NamespaceMarker { } }
namespace Veldalin.Vdc.Utilities.Diagnostics { internal static class NamespaceMarker { } }
namespace Veldalin.Vdc.Utilities.Exceptions { internal static class NamespaceMarker { } }
namespace Veldalin.Vdc.Utilities.Models { internal static class NamespaceMarker { } }
namespace Veldalin.Vdc.Utilities.Settings { internal static class NamespaceMarker { } }
namespace Veldalin.Vdc.Utilities.Subscribers { internal static class NamespaceMarker { } }
namespace Veldalin.Vdc.Utilities.ConfigurableFieldSets.Fields { internal static class NamespaceMarker { } }
// The type that 007's CalibrateViewModel aliases; no member of it is used.
namespace Veldalin.Vdc.Utilities.Helpers { public static class ApplicationHelper { } }
