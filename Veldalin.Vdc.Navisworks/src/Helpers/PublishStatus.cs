/*
 * Maps suitability codes to localized publish-status display names through a fixed list of three
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.Helpers
{
	public class PublishStatus
	{
		public static List<Status> Statuses = new List<Status>
		{
			new Status{Name = Resources.Coordination, InternalName = "issued_for_coordination"},
			new Status{Name = Resources.Construction, InternalName = "issued_for_construction"},
			new Status{Name = Resources.AsBuilt, InternalName = "as_built"}
		};

		public static string GetStatusForSuitability(string suitability)
		{
			// Returns null when no entry's InternalName matches, including for a null code.
			return Statuses.FirstOrDefault(status => status.InternalName == suitability)?.Name;
		}
	}

	public class Status
	{
		public string Name { get; set; }
		public string InternalName;
	}
}
