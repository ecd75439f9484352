/*
 * Builds mesh data from triangles that Navisworks passes to a primitives callback, and hands
 * PMF-to-PWF conversion to native code. Triangle appends raw corner positions and normals, three
 * floats each, to pending buffers. CreateFace or CreateFaceNew then moves those corners into the
 * Vertices, Normals and Faces lists, merging corners whose position and normal match. One of the
 * SaveToFile variants then pushes vertices, normals and index triples through UnmanagedPmfMethods,
 * and the Clear methods reset the buffers between meshes. ExportPwf.Start separately runs the
 * native PMF-to-PWF writer and logs which output files exist afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows;
using Veldalin.Vdc.Navisworks.Helpers;
using Autodesk.Navisworks.Api.Interop.ComApi;
using Veldalin.Vdc.Navisworks.Models;
using Veldalin.Vdc.Utilities.Models;
using System.Data;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Constants;

namespace Veldalin.Vdc.Navisworks.Exporter
{
    using Constants = Veldalin.Vdc.Navisworks.Helpers.Constants;

    /// <summary>
    /// Thin wrapper that runs the native PMF-to-PWF conversion and reports its results in the log.
    /// </summary>
    public class ExportPwf
    {
        #region Public Instance Methods

        /// <summary>
        /// The six min/max values are passed to the native writer unchanged as a bounding range.
        /// Each output path is logged only if a file is present there afterwards, so a path with no
        /// file produces no message.
        /// </summary>
        public void Start(string pmfPath, string outputPathNode, string outputPathMeshNode,
                          string outputPathMesh, string outputPathCell, double minx, double miny, double minz, double maxx, double maxy, double maxz)
        {
            // The whole conversion happens in this native call; Start reads nothing back from it
            // except the files it leaves on disk.
            UnmanagedPwfMethods.WritePmfToPwf(pmfPath, outputPathNode, outputPathMeshNode,
                                              outputPathMesh, outputPathCell, minx, miny, minz, maxx, maxy, maxz);
            if (File.Exists(outputPathNode))
            {
                LogHelper.Log.Verbose("PWF Node file created successfully: " + outputPathNode);
            }
            if (File.Exists(outputPathMeshNode))
            {
                LogHelper.Log.Verbose("PWF MeshNode file created successfully: " + outputPathMeshNode);
            }
            if (File.Exists(outputPathMesh))
            {
                LogHelper.Log.Verbose("PWF Mesh file created successfully: " +  outputPathMesh);
            }
            if (File.Exists(outputPathCell))
            {
                LogHelper.Log.Verbose("PWF Cell file created successfully: " +  outputPathCell);
            }
        }
        #endregion
    }

    /// <summary>
    /// Navisworks calls Triangle, Line, Point and SnapPoint on this listener while it walks a
    /// node's geometry. Only Triangle stores anything, so the later face-building and save calls
    /// see triangles alone.
    /// </summary>
    class CallbackListener : InwSimplePrimitivesCB
    {
        #region Members
        /// <summary>
        /// Flat x,y,z floats of the merged vertices, three per vertex; a face index n refers to
        /// floats 3n to 3n+2.
        /// </summary>
        protected List<float> Vertices = new List<float>();

        /// <summary>
        /// Normals parallel to Vertices, so the same 3n offset gives a vertex's normal.
        /// </summary>
        protected List<float> Normals = new List<float>();

        /// <summary>
        /// Unmerged corners from Triangle, nine floats per triangle, waiting for CreateFace or
        /// CreateFaceNew.
        /// </summary>
        protected List<float> TmpVertices = new List<float>();

        protected List<float> TmpNormals = new List<float>();

        /// <summary>
        /// Index triples into Vertices, one triple per triangle, in the order the corners arrived.
        /// </summary>
        protected List<uint>  Faces    = new List<uint>();

        /// <summary>
        /// Maps a vertex hash to its index in Vertices; only valid during one CreateFace or
        /// CreateFaceNew call, which each clear it at the end.
        /// </summary>
        protected Dictionary<int, uint> VertexIndexes = new Dictionary<int, uint>();

        /// <summary>
        /// Scratch buffers for SaveToFileOnFaceLess, holding one compacted sub-mesh; emptied at the
        /// end of each call.
        /// </summary>
        private readonly List<float> _v = new List<float>();
        private readonly List<float> _n = new List<float>();
        private readonly List<ushort>  _f = new List<ushort>();
        /// <summary>
        /// Key is a float offset into Vertices (face index times 3), value is the vertex's new
        /// index in the compacted _v buffer.
        /// </summary>
        private readonly Dictionary<int, int> _vertexNewIndexes = new Dictionary<int, int>();
        #endregion

        /// <summary>
        /// Counts floats, not vertices: divide by 3 for pending corners, by 9 for pending
        /// triangles.
        /// </summary>
        public int GetVerticeCount()
        {
            return TmpVertices.Count;
        }

        /// <summary>
        /// Also a float count, three per merged vertex.
        /// </summary>
        public int GetSubVerticeCount()
        {
            return Vertices.Count;
        }

        /// <summary>
        /// Counts indices; three make one triangle.
        /// </summary>
        public int GetFaceCount()
        {
            return  Faces.Count;
        }

        /// <summary>
        /// Combines the three float hashes with the 17/23 multiply-add scheme; unchecked lets the
        /// products wrap instead of throwing. Equal coordinates always give equal hashes, but
        /// different coordinates can collide, so callers compare the actual values after a hit.
        /// </summary>
        public int GetHash( float x, float y, float z )
        {
            unchecked 
            {
                int hash = 17;
                hash = hash * 23 + x.GetHashCode();
                hash = hash * 23 + y.GetHashCode();
                hash = hash * 23 + z.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Merges all pending corners into Vertices/Normals/Faces. A corner reuses an earlier
        /// vertex only when its hash is found and both position and normal lie within
        /// FloatComparisonTolerance; otherwise it becomes a new vertex.
        /// </summary>
        public void CreateFace()
        {
            // Counts vertices appended in this call and serves as the next new vertex's index, so
            // Faces indices match Vertices offsets only if Vertices was empty on entry.
            uint index = 0;

            for (var i = 0; i < TmpVertices.Count; i += 3)
            {
                int vHash = GetHash(TmpVertices[i], TmpVertices[i + 1], TmpVertices[i + 2]);
                if (VertexIndexes.ContainsKey(vHash))
                {
                    // The stored vertex index times 3 gives the float offset of that vertex in
                    // Vertices and Normals.
                    int idxInVertex = (int)VertexIndexes[vHash] * 3;
                    //If exists, don't add vertex, just add face
                    if ((Math.Abs(TmpVertices[i] - Vertices[idxInVertex]) > Constants.FloatComparisonTolerance) ||
                        (Math.Abs(TmpVertices[i + 1] - Vertices[idxInVertex + 1]) > Constants.FloatComparisonTolerance) ||
                        (Math.Abs(TmpVertices[i + 2] - Vertices[idxInVertex + 2]) > Constants.FloatComparisonTolerance))
                    {
                        // Hash collision: same hash but a different position, so the corner gets
                        // its own vertex. It is not entered in VertexIndexes, since the key
                        // already belongs to the first vertex.
                        Vertices.Add(TmpVertices[i]);
                        Vertices.Add(TmpVertices[i + 1]);
                        Vertices.Add(TmpVertices[i + 2]);


                        Normals.Add(TmpNormals[i]);
                        Normals.Add(TmpNormals[i + 1]);
                        Normals.Add(TmpNormals[i + 2]);


                        Faces.Add(index);
                        index++;
                    }
                    else
                    {
                        // Same position but a different normal, as on a hard edge, so the vertex
                        // is split; again the new copy is not registered under the hash.
                        if ((Math.Abs(Normals[idxInVertex] - TmpNormals[i]) > Constants.FloatComparisonTolerance) ||
                            (Math.Abs(Normals[idxInVertex + 1] - TmpNormals[i + 1]) > Constants.FloatComparisonTolerance) ||
                            (Math.Abs(Normals[idxInVertex + 2] - TmpNormals[i + 2]) > Constants.FloatComparisonTolerance))
                        {
                            Vertices.Add(TmpVertices[i]);
                            Vertices.Add(TmpVertices[i + 1]);
                            Vertices.Add(TmpVertices[i + 2]);


                            Normals.Add(TmpNormals[i]);
                            Normals.Add(TmpNormals[i + 1]);
                            Normals.Add(TmpNormals[i + 2]);

                            Faces.Add(index);
                            index++;
                        }
                        else
                        {
                            // Position and normal both match, so only the existing index is added
                            // to Faces.
                            Faces.Add(VertexIndexes[vHash]);
                        }
                    }
                }
                else
                {
                    // First corner with this hash becomes a new vertex and the owner of the hash
                    // key.
                    Vertices.Add(TmpVertices[i]);
                    Vertices.Add(TmpVertices[i + 1]);
                    Vertices.Add(TmpVertices[i + 2]);


                    Normals.Add(TmpNormals[i]);
                    Normals.Add(TmpNormals[i + 1]);
                    Normals.Add(TmpNormals[i + 2]);

                    VertexIndexes.Add(vHash, index);
                    Faces.Add(index);
                    index++;
                }
            }

            // Clears the pending corners and the hash map so the next batch of Triangle calls
            // starts empty; the merged lists are kept for saving.
            TmpNormals.Clear();
            TmpVertices.Clear();
            VertexIndexes.Clear();
        }

        /// <summary>
        /// Merges only the pending floats from start up to end, exclusive, stepping one corner
        /// (three floats) at a time. Unlike CreateFace it keys on position and normal together,
        /// uses a slower per-coordinate lookup after a hash collision, and leaves
        /// TmpVertices/TmpNormals in place for the caller to clear.
        /// </summary>
        public void CreateFaceNew(int start, int end)
        {
            uint index = 0;

            for (var i = start; i < end; i += 3)
            {
                var vertex = new Vector3(TmpVertices[i], TmpVertices[i + 1], TmpVertices[i + 2]);
                var normal = new Vector3(TmpNormals[i], TmpNormals[i + 1], TmpNormals[i + 2]);
                // The two int hash codes become float components of a Vector2, so precision can be
                // lost and distinct corners can share a key; the position and normal checks below
                // catch that.
                var hashKey = new Vector2(vertex.GetHashCode(), normal.GetHashCode());
                if (VertexIndexes.ContainsKey(hashKey.GetHashCode()))
                {
                    // Float offset of the candidate vertex, used for the tolerance comparison.
                    int idxInVertex = (int)VertexIndexes[hashKey.GetHashCode()] * 3;
                    //If exists, don't add vertex, just add face
                    if ((Math.Abs(TmpVertices[i] - Vertices[idxInVertex]) > Constants.FloatComparisonTolerance) ||
                        (Math.Abs(TmpVertices[i + 1] - Vertices[idxInVertex + 1]) > Constants.FloatComparisonTolerance) ||
                        (Math.Abs(TmpVertices[i + 2] - Vertices[idxInVertex + 2]) > Constants.FloatComparisonTolerance))
                    {
                        // Collision path: _slowCheck indexes vertices by the hash codes of x, then
                        // y, then z, so a corner is found only when all three coordinates hash the
                        // same.
                        bool found = false;
                        // When _slowCheck is empty the lookup is skipped, and the else branch
                        // below seeds it with this corner.
                        if (_slowCheck.Count > 0)
                        {
                            if (_slowCheck.ContainsKey(TmpVertices[i].GetHashCode()))
                            {
                                if (_slowCheck[TmpVertices[i].GetHashCode()].ContainsKey(TmpVertices[i + 1].GetHashCode()))
                                {
                                    if (_slowCheck[TmpVertices[i].GetHashCode()][TmpVertices[i + 1].GetHashCode()].ContainsKey(
                                        TmpVertices[i + 2].GetHashCode()))
                                    {
                                        found = true;
                                    }
                                    else
                                    {
                                        // The z level is missing, so the current index is recorded
                                        // there before the vertex is appended under that same
                                        // index.
                                        _slowCheck[TmpVertices[i].GetHashCode()][TmpVertices[i + 1].GetHashCode()][
                                            TmpVertices[i + 2].GetHashCode()] = index;
                                    }
                                }
                                else
                                {
                                    _slowCheck[TmpVertices[i].GetHashCode()][TmpVertices[i + 1].GetHashCode()] =
                                        new NAryDictionary<int, uint>
                                        {
                                            [TmpVertices[i + 2].GetHashCode()] = index
                                        };
                                }
                            }
                            else
                            {
                                // A new x entry is built holding just this y and z, pointing at
                                // the index about to be appended.
                                _slowCheck[TmpVertices[i].GetHashCode()] = new NAryDictionary<int, int, uint>
                                {
                                    [TmpVertices[i + 1].GetHashCode()] = new NAryDictionary<int, uint>
                                    {
                                        [TmpVertices[i + 2].GetHashCode()] = index
                                    }
                                };
                            }

                            // An exact coordinate match found through _slowCheck reuses that
                            // vertex only if all three normal hash codes match too; otherwise a
                            // new vertex is appended.
                            if (found)
                            {
                                var idx3 = (int)_slowCheck[TmpVertices[i].GetHashCode()][TmpVertices[i + 1].GetHashCode()][
                                       TmpVertices[i + 2].GetHashCode()] * 3;
                                // Normals here are compared by hash code rather than tolerance, so
                                // only normals with matching hash codes count as equal.
                                if ((Normals[idx3].GetHashCode() == TmpNormals[i].GetHashCode()) &&
                                    (Normals[idx3 + 1].GetHashCode() == TmpNormals[i + 1].GetHashCode()) &&
                                    (Normals[idx3 + 2].GetHashCode() == TmpNormals[i + 2].GetHashCode()))
                                {
                                    Faces.Add(_slowCheck[TmpVertices[i].GetHashCode()][TmpVertices[i + 1].GetHashCode()][
                                       TmpVertices[i + 2].GetHashCode()]);
                                    continue;
                                }

                                // Same position but a different normal: a new vertex is added, and
                                // the _slowCheck entry keeps pointing at the earlier one.
                                Vertices.Add(TmpVertices[i]);
                                Vertices.Add(TmpVertices[i + 1]);
                                Vertices.Add(TmpVertices[i + 2]);


                                Normals.Add(TmpNormals[i]);
                                Normals.Add(TmpNormals[i + 1]);
                                Normals.Add(TmpNormals[i + 2]);

                                Faces.Add(index);
                                index++;
                                continue;
                            }

                            // The corner was not in _slowCheck and has just been registered there
                            // under index, so it is appended with that index.
                            Vertices.Add(TmpVertices[i]);
                            Vertices.Add(TmpVertices[i + 1]);
                            Vertices.Add(TmpVertices[i + 2]);


                            Normals.Add(TmpNormals[i]);
                            Normals.Add(TmpNormals[i + 1]);
                            Normals.Add(TmpNormals[i + 2]);

                            Faces.Add(index);
                            index++;
                        }
                        else
                        {
                            Vertices.Add(TmpVertices[i]);
                            Vertices.Add(TmpVertices[i + 1]);
                            Vertices.Add(TmpVertices[i + 2]);


                            Normals.Add(TmpNormals[i]);
                            Normals.Add(TmpNormals[i + 1]);
                            Normals.Add(TmpNormals[i + 2]);

                            Faces.Add(index);
                            {
                                // First collision in this call: the x and y levels are created
                                // fresh and z is set to the index just added to Faces, before
                                // index advances.
                                _slowCheck[TmpVertices[i].GetHashCode()] = new NAryDictionary<int, int, uint>
                                {
                                    [TmpVertices[i + 1].GetHashCode()] = new NAryDictionary<int, uint>()
                                };
                                _slowCheck[TmpVertices[i].GetHashCode()][TmpVertices[i + 1].GetHashCode()][
                                TmpVertices[i + 2].GetHashCode()] = index;
                            }
                            index++;
                        }
                    }
                    else
                    {
                        // Key and position both match; the vertex is reused only if the normal
                        // hash codes also match exactly.
                        if ((Normals[idxInVertex].GetHashCode() == TmpNormals[i].GetHashCode()) &&
                            (Normals[idxInVertex + 1].GetHashCode() == TmpNormals[i + 1].GetHashCode()) &&
                            (Normals[idxInVertex + 2].GetHashCode() == TmpNormals[i + 2].GetHashCode()))
                        {
                            Faces.Add(VertexIndexes[hashKey.GetHashCode()]);
                        }
                        else
                        {
                            // Normal differs, so the corner is added as a split vertex without
                            // taking over the key.
                            Vertices.Add(TmpVertices[i]);
                            Vertices.Add(TmpVertices[i + 1]);
                            Vertices.Add(TmpVertices[i + 2]);


                            Normals.Add(TmpNormals[i]);
                            Normals.Add(TmpNormals[i + 1]);
                            Normals.Add(TmpNormals[i + 2]);

                            Faces.Add(index);
                            index++;
                        }
                    }
                }
                else
                {
                    // First corner with this key becomes a new vertex registered under the
                    // combined hash.
                    Vertices.Add(TmpVertices[i]);
                    Vertices.Add(TmpVertices[i + 1]);
                    Vertices.Add(TmpVertices[i + 2]);


                    Normals.Add(TmpNormals[i]);
                    Normals.Add(TmpNormals[i + 1]);
                    Normals.Add(TmpNormals[i + 2]);

                    VertexIndexes.Add(hashKey.GetHashCode(), index);
                    Faces.Add(index);
                    index++;
                }
            }

            // Both lookup tables apply only within one call, so they are emptied before the next
            // range is merged.
            _slowCheck.Clear();
            VertexIndexes.Clear();
        }

        /// <summary>
        /// Sends the whole merged mesh to the native PMF writer, then clears the merged lists.
        /// Vertex count and indices are cast to ushort, so they stay correct only below 65536
        /// vertices.
        /// </summary>
        public void SaveToFile()
        {
            var vertexArray = Vertices.ToArray();
            var normalArray = Normals.ToArray();
            // Vertices and normals go first in one call, with the vertex count being floats
            // divided by 3.
            UnmanagedPmfMethods._SetMeshVerticeNormal(vertexArray,
                                        normalArray, (ushort)(Vertices.Count / 3));

            // Each triangle is then sent as its own three-index call; Faces is assumed to hold a
            // multiple of three entries.
            for (var i = 0; i < Faces.Count; i += 3)
            UnmanagedPmfMethods._SetMeshFace(new ushort[]
                {
                (ushort)Faces[i],
                (ushort)Faces[i + 1],
                (ushort)Faces[i + 2],
                },
                3);
            Normals.Clear();
            Vertices.Clear();
            Faces.Clear();
        }

        /// <summary>
        /// Writes the triangles whose Faces entries lie between start and count (count is an end
        /// index, not a length) as a self-contained mesh with only the vertices they use,
        /// renumbered from 0.
        /// </summary>
        public void SaveToFileOnFaceLess(int start, int count)
        {
            for (var i = start; i < count; i++)
            {
                int idxInVertex = (int)Faces[i] * 3;

                // A vertex already copied for this sub-mesh reuses its new index. For example,
                // Faces entries 5, 2, 5 yield _v holding vertices 5 and 2 and _f = 0, 1, 0.
                if (_vertexNewIndexes.ContainsKey(idxInVertex))
                {
                    _f.Add((ushort)_vertexNewIndexes[idxInVertex]);
                }
                else
                {
                    _v.Add(Vertices[idxInVertex]);
                    _v.Add(Vertices[idxInVertex + 1]);
                    _v.Add(Vertices[idxInVertex + 2]);
                    _n.Add(Normals[idxInVertex]);
                    _n.Add(Normals[idxInVertex + 1]);
                    _n.Add(Normals[idxInVertex + 2]);
                    // The new index is the position of the vertex just appended to _v, i.e. the
                    // float count divided by 3, minus one.
                    _vertexNewIndexes.Add(idxInVertex, _v.Count / 3 - 1);
                    _f.Add((ushort)((_v.Count / 3) - 1));
                }
            }

            var vertexArray = _v.ToArray();
            var normalArray = _n.ToArray();
            // Only the compacted vertices and renumbered faces are sent, so indices fit in ushort
            // whenever the range uses fewer than 65536 distinct vertices.
            UnmanagedPmfMethods._SetMeshVerticeNormal(vertexArray,
                        normalArray, (ushort)(_v.Count / 3));

            for (var i = 0; i < _f.Count; i += 3)
                UnmanagedPmfMethods._SetMeshFace(new []
                                           {
                                                        _f[i],
                                                        _f[i + 1],
                                                        _f[i + 2],
                                                    },
                                           3);
            // All scratch state is reset so the next range starts numbering from 0 again.
            _v.Clear();
            _n.Clear();
            _f.Clear();
            _vertexNewIndexes.Clear();
        }

        /// <summary>
        /// Writes count vertices starting at vertex start, treating them as unindexed triangles:
        /// corners i, i+1 and i+2 form one face. For start 2 and count 6 it copies floats 6 to 23
        /// and sends faces 0,1,2 and 3,4,5. GetRange throws if the range runs past the end of the
        /// lists, and nothing is cleared afterwards.
        /// </summary>
        public void SaveToFile(int start, int count)
        {
            var vertexArray = new float[count * 3];
            var normalArray = new float[count * 3];

            // start and count are vertex counts, so both are multiplied by 3 to get float offsets.
            Vertices.GetRange(start * 3, count * 3).CopyTo(vertexArray);
            Normals.GetRange(start * 3, count * 3).CopyTo(normalArray);
            UnmanagedPmfMethods._SetMeshVerticeNormal(vertexArray,
                                        normalArray, (ushort)count);

            // Face indices are local to the copied block, starting at 0, not offsets into the full
            // Vertices list.
            for (var i = 0; i < count; i += 3)
            UnmanagedPmfMethods._SetMeshFace(new ushort[]
                {
                (ushort)i,
                (ushort)(i + 1),
                (ushort)(i + 2),
                },
                3);
        }

        /// <summary>
        /// Discards pending Triangle input; needed after CreateFaceNew, which leaves it in place.
        /// </summary>
        public void ClearListData()
        {
            TmpNormals.Clear();
            TmpVertices.Clear();
        }

        /// <summary>
        /// Resets the merged mesh, including vertices kept after a ranged SaveToFile call.
        /// </summary>
        public void ClearSplitData()
        {
            Vertices.Clear();
            Normals.Clear();
            Faces.Clear();
        }
        
        /// <summary>
        /// Appends the three corners' positions and then their normals to the pending buffers, nine
        /// floats each, keeping the two lists the same length and in corner order.
        /// </summary>
        public void Triangle(InwSimpleVertex v1, InwSimpleVertex v2, InwSimpleVertex v3)
        {
            // The COM coordinate arrays are read at indices 1 to 3, so they are treated as 1-based
            // arrays, as COM arrays usually are.
            var coord = (Array) v1.coord;
            TmpVertices.Add(((float) coord.GetValue(1)));
            TmpVertices.Add(((float) coord.GetValue(2)));
            TmpVertices.Add(((float) coord.GetValue(3)));
            coord = (Array) v2.coord;
            TmpVertices.Add(((float) coord.GetValue(1)));
            TmpVertices.Add(((float) coord.GetValue(2)));
            TmpVertices.Add(((float) coord.GetValue(3)));
            coord = (Array) v3.coord;
            TmpVertices.Add(((float) coord.GetValue(1)));
            TmpVertices.Add(((float) coord.GetValue(2)));
            TmpVertices.Add(((float) coord.GetValue(3)));

            // Each corner carries its own normal, so a triangle may have three different normals,
            // which lets the merge split vertices along hard edges.
            var normal = (Array) v1.normal;

            TmpNormals.Add(((float) normal.GetValue(1)));
            TmpNormals.Add(((float) normal.GetValue(2)));
            TmpNormals.Add(((float) normal.GetValue(3)));

            normal = (Array) v2.normal;

            TmpNormals.Add(((float) normal.GetValue(1)));
            TmpNormals.Add(((float) normal.GetValue(2)));
            TmpNormals.Add(((float) normal.GetValue(3)));

            normal = (Array) v3.normal;

            TmpNormals.Add(((float) normal.GetValue(1)));
            TmpNormals.Add(((float) normal.GetValue(2)));
            TmpNormals.Add(((float) normal.GetValue(3)));
        }

        /// <summary>
        /// Lines, points and snap points from the callback are ignored, so they never reach the
        /// mesh buffers.
        /// </summary>
        public void Line(InwSimpleVertex v1, InwSimpleVertex v2)
        {
        }

        public void Point(InwSimpleVertex v1)
        {
        }

        public void SnapPoint(InwSimpleVertex v1)
        {
        }
        /// <summary>
        /// Empty subclasses that give the nested dictionary types short names; each extra key type
        /// adds one more level of dictionary.
        /// </summary>
        private class NAryDictionary<TKey, TValue> : Dictionary<TKey, TValue>
        {

        }
        private class NAryDictionary<TKey1, TKey2, TValue> : Dictionary<TKey1, NAryDictionary<TKey2, TValue>>
        {

        }

        private class NAryDictionary<TKey1, TKey2, TKey3, TValue> : Dictionary<TKey1, NAryDictionary<TKey2, TKey3, TValue>>
        {

        }

        /// <summary>
        /// Three-level lookup (x hash, y hash, z hash) to a vertex index, used only by
        /// CreateFaceNew after a collision in VertexIndexes.
        /// </summary>
        private readonly NAryDictionary<int, int, int, uint> _slowCheck = new NAryDictionary<int, int, int, uint>();
    }
    /// <summary>
    /// Holds one flat list of floats in line_v, created empty by the constructor.
    /// </summary>
    class LineNode
    {
        public LineNode()
        {
            line_v = new List<float>();
        }

        public List<float> line_v;
    };

    /// <summary>
    /// Pairs a start value with a 16-float array, enough for a 4x4 matrix, and a flag that starts
    /// false.
    /// </summary>
    class MeshIdx
    {

        public MeshIdx()
        {
            // Allocated zero-filled, so an unset matrix reads as all zeros rather than identity.
            matrix = new float[16];
            sameMatrix = false;
        }


        public int start;
        public float[] matrix;
        public bool sameMatrix;
    };
}
