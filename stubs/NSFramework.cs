// Stand-in for NSFramework, the ProjectPenguin host's structural model (the maker's, not to be had):
// storeys, joints, loads, beams, columns and slabs, with the members that the cards call.
using System.Collections.Generic;
using System.Linq;
using NSFramework.NSElement;
using NSGeo.Geometry;

namespace NSFramework.NSElement
{
    public class NSLoadCaseDetails { }

    public class NSJointLoad
    {
        public double Fx { get; set; }
        public double Fy { get; set; }
        public double Fz { get; set; }
        public double Mx { get; set; }
        public double My { get; set; }
        public double Mz { get; set; }
        public NSLoadCaseDetails LoadCase { get; set; }
    }

    public class NSStdFloor
    {
        public Plane referencePlane;

        public NSStdFloor(Plane referencePlane) { this.referencePlane = referencePlane; }
    }

    public class NSJoint
    {
        public NSJoint(NSStdFloor parent, Point3d location) { Parent = parent; Location = location; }

        public NSStdFloor Parent { get; }
        public Point3d Location { get; set; }

        public object Clone() => MemberwiseClone();
    }

    public class NSColumn { }

    public class NSBeam
    {
        public NSBeam(Curve curve) { Curve = curve; }

        public Curve Curve { get; }
    }

    public class NSSlab
    {
        public Brep brep;

        /// <summary>The edges run round the slab, each starting where the one before ends.</summary>
        public NSSlab(params Curve[] edges)
        {
            Edges = edges;
            brep = new Brep(edges.Select(e => e.PointAt(0)));
        }

        public Curve[] Edges { get; }
        public bool RoomIsHole { get; set; }
        public bool SlabIsMid { get; set; }

        /// <summary>Whether every corner of the slab lies in the region or on its outline.</summary>
        public bool InRegion(Brep region) => Edges.All(e => region.PointIsIn(e.PointAt(0), 1.0, out _) >= 0);
    }
}

namespace NSFramework.NSModel
{
    public class NSModel
    {
        public List<NSStdFloor> StdFloors { get; } = new List<NSStdFloor>();
        public Dictionary<NSStdFloor, NSStdFloorElements> Elements { get; } = new Dictionary<NSStdFloor, NSStdFloorElements>();
    }

    public class NSStdFloorElements
    {
        public List<NSColumn> Columns { get; } = new List<NSColumn>();
        public List<NSBeam> Beams { get; } = new List<NSBeam>();
        public List<NSSlab> Slabs { get; } = new List<NSSlab>();
    }
}
