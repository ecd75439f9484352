/*
 * Entity for a tool type whose key is supplied by the caller. TemplateInfo refers to it through
 * ToolTypeId.
 */
namespace Veldalin.DB.Models {

    public class ToolType {

        [System.Obsolete("For Entity Framework use only. Please do not reference in application code.", true)]
        private ToolType() { }

        public ToolType(long toolTypeId, string name, string? toolEngineName) {
            ToolTypeId = toolTypeId;
            Name = name;
            ToolEngineName = toolEngineName;
        }

        /// <summary>
        /// Entity Framework's naming convention accepts a property called the type name plus Id as
        /// the key.
        /// </summary>
        public long ToolTypeId { get; set; }
        public string Name { get; set; }
        public string? ToolEngineName { get; set; }
    }

}
