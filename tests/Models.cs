using System.Linq;
using NSFramework.NSElement;
using NSFramework.NSModel;
using NSGeo.Geometry;

namespace Tests
{
    static class Models
    {
        /// <summary>A model with a storey at each level, each with a column (none when withColumns is false) and no slab yet.</summary>
        public static NSModel Frame(bool withColumns, params double[] levels)
        {
            // Each storey's plane lies level at its z. SetSubBeamCard gives nothing when there are
            // no columns, so tests that want sub-beams pass true.
            var model = new NSModel();
            foreach (double z in levels)
            {
                var storey = new NSStdFloor(new Plane(new Point3d(0, 0, z), Vector3d.ZAxis));
                var elements = new NSStdFloorElements();
                if (withColumns)
                    elements.Columns.Add(new NSColumn());
                model.StdFloors.Add(storey);
                model.Elements.Add(storey, elements);
            }
            return model;
        }

        /// <summary>Adds a slab to a storey, its outline given as x, y pairs at the storey's level, with a beam on each edge.</summary>
        public static NSSlab AddSlab(this NSModel model, int storey, params double[] xy)
        {
            NSStdFloor std = model.StdFloors[storey];
            // The pairs are read two at a time, so an odd last value is dropped. The corners stay
            // at the storey's level.
            Point3d[] corners = Enumerable.Range(0, xy.Length / 2)
                .Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], std.referencePlane.OriginZ)).ToArray();
            // The last corner links back to the first, which closes the outline as NSSlab needs.
            LineCurve[] edges = corners.Select((c, i) => new LineCurve(c, corners[(i + 1) % corners.Length])).ToArray();
            var slab = new NSSlab(edges);
            // Each edge also gets a beam, so the slab outline appears among the storey's beams.
            model.Elements[std].Beams.AddRange(edges.Select(e => new NSBeam(e)));
            model.Elements[std].Slabs.Add(slab);
            return slab;
        }
    }
}
