// Stand-in for the host's geometry types (Autodesk.Revit.DB): points, curves, boxes, transforms and the project's location.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);
        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static XYZ operator *(double k, XYZ a) => new XYZ(k * a.X, k * a.Y, k * a.Z);
    }

    public abstract class Curve
    {
        /// <summary>0 for the start, 1 for the end.</summary>
        public abstract XYZ GetEndPoint(int index);
    }

    public class Line : Curve
    {
        private readonly XYZ[] _ends;

        private Line(XYZ start, XYZ end) { _ends = new[] { start, end }; }

        /// <summary>
        /// Any two points are accepted, even equal ones, whereas Revit's CreateBound throws when
        /// the points are closer than its short-curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ start, XYZ end) => new Line(start, end);

        public override XYZ GetEndPoint(int index) => _ends[index];
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; }
        public XYZ MaximumPoint { get; }
    }

    /// <summary>An affine map: a point p goes to Origin + p.X*BasisX + p.Y*BasisY + p.Z*BasisZ.</summary>
    public class Transform
    {
        public Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public XYZ Origin { get; }
        public XYZ BasisX { get; }
        public XYZ BasisY { get; }
        public XYZ BasisZ { get; }

        /// <summary>Turns by angle (radians) about the vertical axis through point.</summary>
        public static Transform CreateRotationAtPoint(double angle, XYZ point)
        {
            // Revit's CreateRotationAtPoint also takes the axis as an argument, while this stub
            // can only turn about the vertical axis.
            double c = Math.Cos(angle), s = Math.Sin(angle);
            var turn = new Transform(XYZ.Zero, new XYZ(c, s, 0), new XYZ(-s, c, 0), XYZ.BasisZ);
            var back = turn.OfVector(new XYZ(-point.X, -point.Y, -point.Z));
            return new Transform(point + back, turn.BasisX, turn.BasisY, turn.BasisZ);
        }

        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);

        private XYZ OfVector(XYZ v) => v.X * BasisX + v.Y * BasisY + v.Z * BasisZ;

        /// <summary>The map that undoes this one.</summary>
        public Transform Inverse
        {
            get
            {
                // Rows of the inverse 3x3 matrix are the cross products of the columns over the
                // determinant.
                XYZ a = BasisX, b = BasisY, c = BasisZ;
                XYZ bc = Cross(b, c), ca = Cross(c, a), ab = Cross(a, b);
                double det = Dot(a, bc);
                var ix = new XYZ(bc.X / det, ca.X / det, ab.X / det);
                var iy = new XYZ(bc.Y / det, ca.Y / det, ab.Y / det);
                var iz = new XYZ(bc.Z / det, ca.Z / det, ab.Z / det);
                var inverse = new Transform(XYZ.Zero, ix, iy, iz);
                var origin = inverse.OfVector(Origin);
                return new Transform(new XYZ(-origin.X, -origin.Y, -origin.Z), ix, iy, iz);
            }
        }

        private static XYZ Cross(XYZ u, XYZ v) =>
            new XYZ(u.Y * v.Z - u.Z * v.Y, u.Z * v.X - u.X * v.Z, u.X * v.Y - u.Y * v.X);

        private static double Dot(XYZ u, XYZ v) => u.X * v.X + u.Y * v.Y + u.Z * v.Z;
    }

    /// <summary>Where the model sits in shared coordinates: its total transform maps internal points to shared ones.</summary>
    public class ProjectLocation
    {
        private readonly Transform _total;

        public ProjectLocation(Transform total) { _total = total; }

        public Transform GetTotalTransform() => _total;

        /// <summary>
        /// Only the elevation is filled, as the shared Z of the point. Revit's ProjectPosition also
        /// carries the east-west and north-south offsets and the angle.
        /// </summary>
        public ProjectPosition GetProjectPosition(XYZ point) => new ProjectPosition(_total.OfPoint(point).Z);
    }

    public class ProjectPosition
    {
        public ProjectPosition(double elevation) { Elevation = elevation; }

        public double Elevation { get; }
    }
}
