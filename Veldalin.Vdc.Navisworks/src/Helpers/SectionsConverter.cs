/*
 * Converts clip-plane sets for Navisworks. ConvertUnits rescales a set in place between units, and
 * ToAutodeskClipPlanes serializes it with a resolver that drops every property named Unit and
 * skips null values.
 */
using System.Reflection;
using Autodesk.Navisworks.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.Helpers
{
	public static class SectionsConverter
	{
		private static readonly JsonSerializerSettings autodeskClipPlaneSettings = new JsonSerializerSettings
		{
			ContractResolver = new AutodeskClipPlanesContractResolver(),
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Ignore
		};

		public static string ToAutodeskClipPlanes(ClipPlaneSet clipPlanes)
		{
			try
			{
				return JsonConvert.SerializeObject(clipPlanes, Newtonsoft.Json.Formatting.None,
					autodeskClipPlaneSettings);
			}
			catch (JsonSerializationException)
			{
				// A serialization failure returns an empty string instead of throwing.
				return string.Empty;
			}
		}

		public static ClipPlaneSet ConvertUnits(ClipPlaneSet clipPlanes, Units from, Units to)
		{
			// Unit is set to the target even when no scaling happens, and the passed object itself
			// is changed and returned.
			clipPlanes.Unit = UnitConverter.UnitAbbreviation(to);
			if (from != to)
			{
				// The factor is narrowed to float; e.g. feet to metres turns 10 into about 3.048.
				// Only box corners and plane distances are scaled.
				var scaleFactor = (float)UnitConversion.ScaleFactor(from, to);

				if (clipPlanes.OrientedBox != null)
				{
					for (var i = 0; i < 2; i++)
					{
						for (var j = 0; j < 3; j++)
						{
							clipPlanes.OrientedBox.Box[i][j] *= scaleFactor;
						}
					}
				}

				if (clipPlanes.Planes != null && clipPlanes.Planes.Length > 0)
				{
					foreach (var clipPlane in clipPlanes.Planes)
					{
						clipPlane.Distance *= scaleFactor;
					}
				}
			}

			return clipPlanes;
		}
	}

	public class AutodeskClipPlanesContractResolver : DefaultContractResolver
	{
		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			var property = base.CreateProperty(member, memberSerialization);
			if (property.PropertyName == "Unit")
			{
				// This applies to a property named Unit on any type serialized with this resolver.
				property.ShouldSerialize = _ => false;
			}

			return property;
		}
	}
}
