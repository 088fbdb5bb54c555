// The start: does the host's part, wiring the cards as a user's canvas would, through the stand-in host of stubs/.
// dotnet run --project example -- <workbook .xls or .xlsx> <label>@<x>,<y>,<z> ...
using System;
using System.Collections.Generic;
using System.Linq;
using CaesarExcelReader;
using CaesarJointCard;
using NSFramework.NSElement;
using NSGeo.Geometry;
using ProjectPenguin.Cards;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            string workbook = args[0];
            string[][] labels = args.Skip(1).Select(a => a.Split('@')).ToArray();
            List<int> ids = labels.Select(l => (int)DataDelivery.Run(new AbstractNumberCard(), l[0]).Outputs[0]).ToList();
            List<Point3d> points = labels.Select(l => l[1].Split(',').Select(double.Parse).ToArray())
                .Select(c => new Point3d(c[0], c[1], c[2])).ToList();
            var joints = (List<CaesarJoint>)DataDelivery.Run(new CaesarJointCard.CaesarJointCard(), ids, points, workbook).Outputs[0];

            var loadCase = new NSLoadCaseDetails();
            foreach (CaesarJoint joint in joints)
            {
                object[] parts = DataDelivery.Run(new DisassembleCaesarJointCard(), joint).Outputs;
                Console.WriteLine($"分解CaesarJoint: ID {parts[0]} at {parts[1]}");
                foreach (string line in (List<string>)parts[2])
                    Console.WriteLine("  " + line);
                object[] loads = DataDelivery.Run(new GetLoadCard(), joint, joint.Loads.Keys.ToList(), loadCase).Outputs;
                Console.WriteLine($"CaesarJoint2: at {loads[0]}");
                foreach (NSJointLoad load in (loads[1] as List<object>) ?? new List<object>())
                    Console.WriteLine($"  Fx {load.Fx:f2} kN, Fy {load.Fy:f2} kN, Fz {load.Fz:f2} kN");
            }
        }
    }
}
