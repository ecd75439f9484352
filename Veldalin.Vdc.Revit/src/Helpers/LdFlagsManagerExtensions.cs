/*
 * Holds the fallback values for two feature flags and initializes an LdFlagsManager against a new
 * LaunchDarklyMediator, passing on the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Veldalin.Vdc.Revit.Mediators;
using Veldalin.Vdc.Utilities.Helpers;

namespace Veldalin.Vdc.Revit.Helpers
{
	public static class LdFlagsManagerExtensions
	{
		public const string ShowExportGrids = "show-export-grids";
		public const string ShowExportLocations = "show-export-locations";

		/// <summary>
		/// Both flags fall back to true. The map is handed to the manager as its defaults.
		/// </summary>
		private static readonly Dictionary<string, bool> _defaults = new Dictionary<string, bool>
		                                                             {
			                                                             { ShowExportGrids, true },
			                                                             { ShowExportLocations, true }
		                                                             };

		[SuppressMessage("ReSharper", "MemberCanBeMadeStatic.Global")]
		public static async Task Initialize(this LdFlagsManager manager, Action flagsUpdatedCallback)
		{
			var mediator = new LaunchDarklyMediator();
			// ConfigureAwait(false) means the code after the await does not resume on the caller's
			// captured context.
			await manager.Initialize(mediator, _defaults, flagsUpdatedCallback).ConfigureAwait(false);
		}
	}
}
