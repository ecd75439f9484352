/*
 * Plain data holders for a clip-plane setup: a ClipPlaneSet pairs an OrientedBox3D with an array
 * of ClipPlane entries. Each plane is given by a normal vector and a distance, with its own enable
 * flag and a unit name on the set.
 */
using Autodesk.Navisworks.Api.Clash;
using Newtonsoft.Json;

namespace Veldalin.Vdc.Navisworks.Helpers
{
  public class ClipPlaneSet
  {
    public string Type { get; set; }
    public int Version { get; set; }
    public OrientedBox3D OrientedBox { get; set; }
    public ClipPlane[] Planes { get; set; }
    public bool Linked { get; set; }
    public bool Enabled { get; set; }
    public string Unit { get; set; }
  }

  public class OrientedBox3D
  {
    public string Type { get; set; }
    public int Version { get; set; }
    /// <summary>
    /// A jagged array, so the type fixes neither the row count nor the row lengths.
    /// </summary>
    public double[][] Box { get; set; }
    public double[] Rotation { get; set; }
  }

  public class ClipPlane
  {
    public string Type { get; set; }
    public int Version { get; set; }
    public double[] Normal { get; set; }
    public double Distance { get; set; }
    public bool Enabled { get; set; }
  }
}
