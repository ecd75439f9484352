/*
 * Data shapes for redline markups. A collection holds a version, a type and an array of values,
 * and each value carries its own style along with the point arrays used by its kind of shape.
 */
namespace Veldalin.Vdc.Navisworks.Models
{
    public class RedlineCollection
    {
        public double Version { get; set; }
        public RedlineType Type { get; set; }
        /// <summary>
        /// Each value has its own Type and Version, and nothing here makes them match the
        /// collection's.
        /// </summary>
        public RedlineValue[] Values { get; set; }
    }

    public class RedlineValue
    {
        public RedlineType Type { get; set; }
        public double Version { get; set; }
        public int Thickness { get; set; }
        public double[] Color { get; set; }

        // cloud
        public float[] MinPoint { get; set; }
        public float[] MaxPoint { get; set; }

        // text
        public float[] Origin { get; set; }
        public string Text { get; set; }

        // arrow, circle
        public float[] Start { get; set; }
        public float[] End { get; set; }
    }
}
