/*
 * Static extension helpers for planar layout geometry: folding the angle between two vectors into
 * 0–90 degrees, finding a shared endpoint of two lines, projecting a point onto a line along a
 * direction, snapping a point onto a curve, and removing near-duplicate points. The methods are
 * independent and share no state.
 */
using NSGeo.Geometry;
using System;
using System.Collections.Generic;

namespace SubBeamLayout
{
    static class SubBeamGeoUtilities
    {
        internal static double CalCulateIncludedAngle(this Vector3d v1, Vector3d v2)
        {
            // Both vectors must be unit length for the dot product to equal the cosine.
            var angelRad = Math.Acos(v1 * v2); //求夹角（弧度）
            var result = angelRad / Math.PI * 180; //把弧度变回角度
            // Folds the angle so that direction does not matter, for example 120 becomes 60.
            if (result > 90 && result <= 180) result = 180 - result;
            else if (result > 180 && result <= 270) result -= 180;
            else if (result > 270) result = 360 - result;
            return result;
        }
        internal static Point3d IsConnectingLines(Line l1, Line l2)
        {
            // Endpoints are compared by exact equality, and Point3d.Unset is returned when no
            // endpoint is shared.
            if (l1.From == l2.From || l1.From == l2.To)
                return l1.From;
            else if (l1.To == l2.From || l1.To == l2.To)
                return l1.To;
            else return Point3d.Unset;
        }
        internal static Point3d ProjectToLineByVector(this Point3d point, Vector3d vec, Line line)
        {
            if (line.UnitTangent.IsParallelTo(vec) != 0) return Point3d.Unset;
            var nearPoint = line.ClosestPoint(point, false);
            var sideVec = new Vector3d(point - nearPoint);
            var sideLength = sideVec.Length;
            // Points within 1 unit of the line are returned unchanged.
            if (sideLength < 1) { return point; }
            sideVec.Unitize();
            vec.Unitize();
            var angelRad = Math.Acos(sideVec * vec);
            var result = angelRad / Math.PI * 180;
            // Flips vec to the side where the point lies.
            if (result > 90) { vec *= -1; }
            // Moving back along vec by sideLength divided by the cosine lands on the line, so for
            // a 60 degree angle and sideLength 10 the travel is 20.
            var moveVec = (sideVec - vec * (1 / (sideVec * vec))) * sideLength;
            return Transform.Translation(moveVec) * nearPoint;
        }
        internal static bool PointIsInCurve(this Curve l1, ref Point3d point, double tolerance = 1)
        {
            if (!l1.ClosestPoint(point, out var param))
                return false;
            var point2 = l1.PointAt(param);
            if (point2.DistanceTo(point) <= tolerance)
            {
                // On success, the ref point is replaced by the curve point.
                point = point2;
                return true;
            }
            else return false;
        }
        internal static List<Point3d> DistinctPoints(this List<Point3d> points, double tolerance = 1)
        {
            var ps = new List<Point3d>();
            for (int i = 0; i < points.Count; i++)
            {
                bool flag = false;
                // Each point is checked against every earlier input point, including dropped ones,
                // so with a tolerance of 1 the points 0, 0.8 and 1.6 keep only 0.
                for (int j = 0; j < i; j++)
                {
                    if (points[j].DistanceTo(points[i]) <= tolerance)
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    ps.Add(points[i]);
                }
            }
            return ps;
        }
    }
}
