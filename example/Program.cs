// The start: does the host's part, wiring the cards as a user's canvas would, through the stand-in host of stubs/.
// dotnet run --project example -- <workbook .xls or .xlsx> <label>@<x>,<y>,<z> ...
using System;
using System.Collections.Generic;
using System.Linq;
using CaesarExcelReader;
using CaesarJointCard;
using NSDataContainer;
using NSFramework.NSElement;
using NSFramework.NSModel;
using NSGeo.Geometry;
using ProjectPenguin.Cards;
using SubBeamLayout;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            // The first argument is the workbook path; each later argument is split at '@' into a
            // label and its coordinate text, so an argument with no '@' fails when its coordinates
            // are read.
            string workbook = args[0];
            string[][] labels = args.Skip(1).Select(a => a.Split('@')).ToArray();
            // Each label becomes an int id through AbstractNumberCard; ids and points keep the
            // argument order, so the joint card can pair them by position.
            List<int> ids = labels.Select(l => (int)DataDelivery.Run(new AbstractNumberCard(), l[0]).Outputs[0]).ToList();
            // Text such as "1,2,3" gives Point3d(1, 2, 3); fewer than three values throws.
            List<Point3d> points = labels.Select(l => l[1].Split(',').Select(double.Parse).ToArray())
                .Select(c => new Point3d(c[0], c[1], c[2])).ToList();
            var joints = (List<CaesarJoint>)DataDelivery.Run(new CaesarJointCard.CaesarJointCard(), ids, points, workbook).Outputs[0];

            var loadCase = new NSLoadCaseDetails();
            foreach (CaesarJoint joint in joints)
            {
                // The outputs are read as the joint id, its location and a list of text lines.
                object[] parts = DataDelivery.Run(new DisassembleCaesarJointCard(), joint).Outputs;
                Console.WriteLine($"分解CaesarJoint: ID {parts[0]} at {parts[1]}");
                foreach (string line in (List<string>)parts[2])
                    Console.WriteLine("  " + line);
                // All of the joint's load keys are requested, and one load-case object is shared
                // across every joint.
                object[] loads = DataDelivery.Run(new GetLoadCard(), joint, joint.Loads.Keys.ToList(), loadCase).Outputs;
                Console.WriteLine($"CaesarJoint2: at {loads[0]}");
                // If the second output is not a List<object>, an empty list is used and no loads
                // print.
                foreach (NSJointLoad load in (loads[1] as List<object>) ?? new List<object>())
                    Console.WriteLine($"  Fx {load.Fx:f2} kN, Fy {load.Fy:f2} kN, Fz {load.Fz:f2} kN");
            }

            // A one-storey frame at level 0 of one 6000 x 9000 bay: a column at each corner, a beam on each edge, one slab.
            var storey = new NSStdFloor(new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis));
            Point3d[] corners = { new Point3d(0, 0, 0), new Point3d(6000, 0, 0), new Point3d(6000, 9000, 0), new Point3d(0, 9000, 0) };
            // The (i + 1) % 4 index closes the outline, so the fourth edge runs from (0, 9000, 0)
            // back to (0, 0, 0).
            LineCurve[] edges = corners.Select((c, i) => new LineCurve(c, corners[(i + 1) % 4])).ToArray();
            var elements = new NSStdFloorElements();
            elements.Columns.AddRange(corners.Select(c => new NSColumn()));
            elements.Beams.AddRange(edges.Select(e => new NSBeam(e)));
            elements.Slabs.Add(new NSSlab(edges));
            var model = new NSModel();
            model.StdFloors.Add(storey);
            // The floor's elements are stored under the same storey object that was added to
            // StdFloors.
            model.Elements.Add(storey, elements);

            Print<LineCurve>("布置次梁: sub-beam lines", DataDelivery.Run(new SetSubBeamCard(), model, false, 3000).Outputs[0], Show);
            // Each joint's location is rebuilt as an NSJoint on the one storey.
            List<NSJoint> nsJoints = joints.Select(j => new NSJoint(storey, j.Location)).ToList();
            object[] byJoints = DataDelivery.Run(new SetSubBeamByJointCard(), model, nsJoints, 200, false, 3000).Outputs;
            Print<NSJoint>("依据节点布置次梁: adjusted joints", byJoints[0], j => j.Location.ToString());
            Print<LineCurve>("依据节点布置次梁: sub-beam lines", byJoints[1], Show);
            Print<LineCurve>("依据节点布置次梁: secondary sub-beam lines", byJoints[2], Show);
        }

        static string Show(LineCurve curve) => $"{curve.Line.From} -> {curve.Line.To}";

        /// <summary>
        /// The tree is cast to DataContainer&lt;T&gt;, which throws for any other type; each item
        /// prints after its branch key's Index in braces.
        /// </summary>
        static void Print<T>(string title, object tree, Func<T, string> show)
        {
            Console.WriteLine(title);
            foreach (KeyValuePair<Cindex, List<T>> branch in (DataContainer<T>)tree)
                foreach (T item in branch.Value)
                    Console.WriteLine($"  {{{branch.Key.Index}}} {show(item)}");
        }
    }
}
