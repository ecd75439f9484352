/*
 * Declares P/Invoke bindings to two native libraries, pmflib.dll and pwflib.dll. Each binding
 * names its export through EntryPoint, so the C# name can differ from the native one; for example,
 * TestMethod calls TestFunction9. String parameters use the default DllImport marshalling and go
 * across as ANSI character pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Veldalin.Vdc.Navisworks.Exporter {
    /// <summary>
    /// Every member except ReSet returns an int from the native side, and nothing here checks that
    /// value, so interpreting it is left to callers.
    /// </summary>
    internal static class UnmanagedPmfMethods {
        [DllImport("pmflib.dll", EntryPoint = "Init")]
        public static extern int _Init();

        [DllImport("pmflib.dll", EntryPoint = "StartNode")]
        public static extern int _StartNode();

        [DllImport("pmflib.dll", EntryPoint = "StartNodeWithId")]
        public static extern int _StartNodeWithId(UInt64 id);

        [DllImport("pmflib.dll", EntryPoint = "EndNode")]
        public static extern int _EndNode();

        [DllImport("pmflib.dll", EntryPoint = "AddChildNode")]
        public static extern int _AddChildNode(Boolean child);

        [DllImport("pmflib.dll", EntryPoint = "SerizeToFile")]
        public static extern int _SerizeToFile(string path);

        [DllImport("pmflib.dll", EntryPoint = "EndMesh")]
        public static extern int _EndMesh();

        [DllImport("pmflib.dll", EntryPoint = "StartMesh")]
        public static extern int _StartMesh();

        /// <summary>
        /// The float array is passed as a pointer to its first element. The native side decides how
        /// many floats it reads, so the array must be at least that long.
        /// </summary>
        [DllImport("pmflib.dll", EntryPoint = "SetNodeMatrix")]
        public static extern int _SetNodeMatrix(float[] mat);

        [DllImport("pmflib.dll", EntryPoint = "SetNodeType")]
        public static extern int _SetNodeType(UInt16 type);

        [DllImport("pmflib.dll", EntryPoint = "SetMeshColor")]
        public static extern int _SetMeshColor(float[] c);

        [DllImport("pmflib.dll", EntryPoint = "SetMeshShouldUseClockwise")]
        public static extern int _SetMeshShouldUseClockwise();

        [DllImport("pmflib.dll", EntryPoint = "SetDrawTypeTriangle")]
        public static extern int _SetDrawTypeTriangle();

        [DllImport("pmflib.dll", EntryPoint = "SetUnit")]
        public static extern int _SetUnit(string unit);

        [DllImport("pmflib.dll", EntryPoint = "InitReader")]
        public static extern int _InitReader(string path);

        [DllImport("pmflib.dll", EntryPoint = "GetOffset")]
        public static extern int _GetOffset(int propertyId);

        [DllImport("pmflib.dll", EntryPoint = "SetModelOffSet")]
        public static extern int _SetModelOffSet(float x, float y, float z);

        [DllImport("pmflib.dll", EntryPoint = "FinishSelection")]
        public static extern int _FinishSelection();

        [DllImport("pmflib.dll", EntryPoint = "ReSet")]
        public static extern void ReSet();

        /// <summary>
        /// The vertex and normal arrays share one UInt16 size, which caps that count at 65535.
        /// </summary>
        [DllImport("pmflib.dll", EntryPoint = "SetMeshVerticeNormal")]
        public static extern int _SetMeshVerticeNormal(float[] v, float[] n, UInt16 size);

        /// <summary>
        /// Face indices are UInt16, so one call can refer to at most 65536 distinct vertices, index
        /// 0 through 65535.
        /// </summary>
        [DllImport("pmflib.dll", EntryPoint = "SetMeshFace")]
        public static extern int _SetMeshFace(UInt16[] index, UInt16 size);
    }

    internal static class UnmanagedPwfMethods {
        [DllImport("pwflib.dll", EntryPoint = "TestFunction9")]
        public static extern int TestMethod(int a, int b);

        /// <summary>
        /// Takes one input path, four output paths and the min and max corners of a bounding box as
        /// doubles. It returns void, so no failure comes back through a result.
        /// </summary>
        [DllImport("pwflib.dll", EntryPoint = "WriteToPWF")]
        public static extern void WritePmfToPwf(string pmfPath, string outputPathNode, string outputPathMeshNode, string outputPathMesh, string outputPathCell
            , double minx, double miny, double minz, double maxx, double maxy, double maxz);
    }
}
