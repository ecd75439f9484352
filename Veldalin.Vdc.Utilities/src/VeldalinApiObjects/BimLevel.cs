using System;
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    /// <summary>
    /// Object representation of bim level as returned from VDC.
    ///
    /// Example Json from VDC
    /// {
    ///     "bim_levels":
    ///     [
    ///         {
    ///             "elevation":10.12,
    ///             "bim_file_id":881410,
    ///             "location":
    ///             {
    ///                 "name":"First Story"
    ///             },
    ///             "id":1047032
    ///         }
    ///     ]
    /// }
    ///
    /// Location is "transient" meaning that we read it from VDC, but when we
    /// post it to a "SetLevels" request we use "location_id" with just the
    /// integer value of the id.  See "SetLevels" in RevitProjectManager.
    /// </summary>
    public class BimLevel
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("elevation")]
        public double Elevation { get; set; }

        [JsonProperty("bim_file_id")]
        public long BimFileId { get; set; }

        /// <summary>
        /// Filled when reading from the service; writes use LocationId instead, as the summary
        /// above describes.
        /// </summary>
        [JsonProperty("location")]
        public BimLocation Location { get; set; }

        /// <summary>
        /// Remains 0 when the response carries only the nested "location" object.
        /// </summary>
        [JsonProperty("location_id")]
        public long LocationId { get; set; }

        [JsonProperty("created_by_id")]
        public long CreatedById { get; set; }

        // Default constructor for Newtonsoft.Json
        public BimLevel()
        {
        }

        // Copy constructor
        public BimLevel(BimLevel other)
        {
            if (other == null)
            {
                // Copying from null is rejected rather than yielding a default level.
                throw new ArgumentNullException(nameof(other));
            }

            Id = other.Id;
            Elevation = other.Elevation;
            BimFileId = other.BimFileId;
            // Deep-copies the location so edits to the copy never reach the source; a null
            // location stays null.
            Location = other.Location != null ? new BimLocation(other.Location) : null;
            LocationId = other.LocationId;
            CreatedById = other.CreatedById;
        }
    }

    /// <summary>
    /// Object representation of bim location as returned from VDC.
    ///
    /// In our use case we only care about the name of the location, not the ID,
    /// but we do track it.  If we were to post bim levels back to VDC, we would
    /// use a call to SetLocation which would take an option of either the
    /// location ID or a location name to assign to the new level.
    /// </summary>
    public class BimLocation
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        // Default constructor for Newtonsoft.Json
        public BimLocation()
        {
        }

        // Copy constructor
        public BimLocation(BimLocation other)
        {
            // Same null rule as the BimLevel copy constructor, which only calls this for a
            // non-null location.
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            Id = other.Id;
            Name = other.Name;
        }
    }
}
