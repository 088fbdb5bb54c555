// Stand-in for NSGeo.Geometry, the ProjectPenguin host's geometry kernel (the maker's, not to be had):
// points, vectors, lines, planes and planar regions, with the members that the cards call.
using System;
using System.Collections.Generic;

namespace NSGeo.Geometry
{
    public struct Point3d
    {
        public readonly double X, Y, Z;

        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static Point3d Unset => new Point3d(double.MinValue, double.MinValue, double.MinValue);

        public double DistanceTo(Point3d other) => (this - other).Length;

        internal Point3d Plus(Vector3d v) => new Point3d(X + v.X, Y + v.Y, Z + v.Z);

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Point3d p && p == this;
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        public override string ToString() => $"({X:0.##}, {Y:0.##}, {Z:0.##})";
    }

    public struct Vector3d
    {
        /// <summary>Vectors within one degree of each other are parallel.</summary>
        static readonly double ParallelCos = Math.Cos(Math.PI / 180);

        internal double X, Y, Z;

        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Vector3d other) : this(other.X, other.Y, other.Z) { }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(this * this);

        public bool Unitize()
        {
            double length = Length;
            if (length == 0)
                return false;
            X /= length; Y /= length; Z /= length;
            return true;
        }

        /// <summary>1 parallel, -1 opposite, 0 neither.</summary>
        public int IsParallelTo(Vector3d other)
        {
            double cos = this * other / (Length * other.Length);
            return cos >= ParallelCos ? 1 : cos <= -ParallelCos ? -1 : 0;
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b)
            => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        public static Vector3d operator *(double d, Vector3d v) => v * d;
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    public struct Line
    {
        public Point3d From, To;

        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d from, Vector3d span) : this(from, from.Plus(span)) { }

        public double FromX => From.X;
        public double FromY => From.Y;
        public double FromZ => From.Z;
        public double ToX { get => To.X; set => To = new Point3d(value, To.Y, To.Z); }
        public double ToY { get => To.Y; set => To = new Point3d(To.X, value, To.Z); }

        public double Length => From.DistanceTo(To);

        public Vector3d UnitTangent
        {
            get
            {
                Vector3d v = To - From;
                v.Unitize();
                return v;
            }
        }

        public Point3d ClosestPoint(Point3d point, bool limitToFiniteSegment)
        {
            Vector3d span = To - From;
            double t = (point - From) * span / (span * span);
            if (limitToFiniteSegment)
                t = Math.Max(0, Math.Min(1, t));
            return From.Plus(span * t);
        }

        public Point3d PointAtLength(double length) => From.Plus(UnitTangent * length);
    }

    public abstract class Curve
    {
        public abstract bool IsLinear();
        public abstract double GetLength();
        /// <summary>t is the length along the curve from its start.</summary>
        public abstract bool ClosestPoint(Point3d point, out double t);
        public abstract Point3d PointAt(double t);
    }

    public class LineCurve : Curve
    {
        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }
        public LineCurve(Line line) { Line = line; }

        public Line Line { get; }

        public override bool IsLinear() => true;
        public override double GetLength() => Line.Length;

        public override bool ClosestPoint(Point3d point, out double t)
        {
            t = Line.From.DistanceTo(Line.ClosestPoint(point, true));
            return true;
        }

        public override Point3d PointAt(double t) => Line.PointAtLength(t);
    }

    public struct Plane
    {
        internal readonly Point3d Origin;
        internal readonly Vector3d Normal;

        public Plane(Point3d origin, Vector3d normal) { Origin = origin; Normal = normal; }

        public double OriginZ => Origin.Z;
    }

    public struct Transform
    {
        readonly Func<Point3d, Point3d> map;

        Transform(Func<Point3d, Point3d> map) { this.map = map; }

        /// <summary>Moves each point along the direction onto the plane.</summary>
        public static Transform ProjectAlong(Plane plane, Vector3d direction)
            => new Transform(p => p.Plus(direction * ((plane.Origin - p) * plane.Normal / (direction * plane.Normal))));

        public static Transform Translation(Vector3d motion) => new Transform(p => p.Plus(motion));

        public static Point3d operator *(Transform transform, Point3d point) => transform.map(point);
    }

    /// <summary>A flat region bounded by a closed outline of corner points, tested in plan (X, Y).</summary>
    public class Brep
    {
        readonly List<Point3d> outline;

        public Brep(IEnumerable<Point3d> outline) { this.outline = new List<Point3d>(outline); }

        /// <summary>1 inside, 0 within tolerance of the outline, -1 outside.</summary>
        public int PointIsIn(Point3d point, double tolerance, out bool onBoundary)
        {
            var p = new Point3d(point.X, point.Y, 0);
            bool inside = false;
            for (int i = 0, j = outline.Count - 1; i < outline.Count; j = i++)
            {
                Point3d a = new Point3d(outline[j].X, outline[j].Y, 0), b = new Point3d(outline[i].X, outline[i].Y, 0);
                onBoundary = new Line(a, b).ClosestPoint(p, true).DistanceTo(p) <= tolerance;
                if (onBoundary)
                    return 0;
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < a.X + (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y))
                    inside = !inside;
            }
            onBoundary = false;
            return inside ? 1 : -1;
        }
    }
}
