/*
 * Tests the cards that turn a workbook of restraint loads into joints. Each test writes the
 * Summary rows with Workbooks.Write and runs CaesarJointCard on that file through
 * DataDelivery.Run. Some tests then pass the resulting CaesarJoint to DisassembleCaesarJointCard
 * or GetLoadCard. Loads are written in newtons and are expected back in kilonewtons, negated and
 * with the axes turned.
 */
using System.Collections.Generic;
using System.Linq;
using CaesarExcelReader;
using CaesarJointCard;
using NSFramework.NSElement;
using NSGeo.Geometry;
using ProjectPenguin.Cards;
using Xunit;

namespace Tests
{
    public class CaesarJointTests
    {
        /// <summary>
        /// A one-number row starts a node, and the rows after it up to MAX are its load cases,
        /// numbered by the text before the bracket; the 7(OCC) row after MAX is expected not to be
        /// read.
        /// </summary>
        static readonly object[][] Summary =
        {
            new object[] { "NODE / Load Case", "FX N.", "FY N.", "FZ N." },
            new object[] { 10 },
            new object[] { "1(OPE)", 1000, -20000, 3000 },
            new object[] { "2(SUS)", -500, -18000, 0 },
            new object[] { "MAX", 1000, -20000, 3000 },
            new object[] { "7(OCC)", 9000, 9000, 9000 },
            new object[] { 20 },
            new object[] { "1(OPE)", 0, -5000, 0 },
            new object[] { "MAX", 0, -5000, 0 },
        };

        /// <summary>
        /// The ids, one point per id at (id, 0, 0) and the path are the card's three inputs; its
        /// first output is expected to hold one joint per id, in the order of the ids.
        /// </summary>
        static List<CaesarJoint> Read(string path, params int[] ids)
        {
            var points = ids.Select(id => new Point3d(id, 0, 0)).ToList();
            return (List<CaesarJoint>)DataDelivery.Run(new CaesarJointCard.CaesarJointCard(), ids.ToList(), points, path).Outputs[0];
        }

        [Fact]
        public void AbstractNumberCardGivesTheDigitsOfATextAsOneNumber()
        {
            // The digits are expected to be read as one number, and a text with no digits gives 0.
            Assert.Equal(123, DataDelivery.Run(new AbstractNumberCard(), "节点123号").Outputs[0]);
            Assert.Equal(0, DataDelivery.Run(new AbstractNumberCard(), "节点").Outputs[0]);
        }

        [Theory]
        [InlineData(".xls")]
        [InlineData(".xlsx")]
        public void CaesarJointCardReadsLoadsInKilonewtonsNegatedWithTheAxesTurned(string extension)
        {
            CaesarJoint joint = Read(Workbooks.Write(extension, Summary), 10)[0];

            Assert.Equal(new Point3d(10, 0, 0), joint.Location);
            NSJointLoad load = joint.Loads[1];
            // Case 1 has FX 1000, FY -20000 and FZ 3000 N, so Fx is -FZ/1000 = -3, Fy is -FX/1000
            // = -1 and Fz is -FY/1000 = 20.
            Assert.Equal((-3.0, -1.0, 20.0), (load.Fx, load.Fy, load.Fz));
        }

        [Fact]
        public void ReadingStopsAtTheMaxRowAndNodesMissingFromTheWorkbookGetNoLoads()
        {
            List<CaesarJoint> joints = Read(Workbooks.Write(".xlsx", Summary), 10, 30);

            // Node 10 keeps only cases 1 and 2, and node 30, which has no rows, gets an empty
            // Loads.
            Assert.Equal(new[] { 1, 2 }, joints[0].Loads.Keys.OrderBy(k => k));
            Assert.Empty(joints[1].Loads);
        }

        [Fact]
        public void AFileOfAnotherExtensionGivesNoLoads()
        {
            // The .csv file holds the same XSSF content that works as .xlsx, so the extension
            // alone leads to no loads.
            Assert.Empty(Read(Workbooks.Write(".csv", Summary), 10)[0].Loads);
        }

        [Fact]
        public void DisassembleCaesarJointCardGivesIdLocationAndOneLinePerLoadCase()
        {
            CaesarJoint joint = Read(Workbooks.Write(".xls", Summary), 10)[0];

            object[] outputs = DataDelivery.Run(new DisassembleCaesarJointCard(), joint).Outputs;

            Assert.Equal(10, outputs[0]);
            Assert.Equal(new Point3d(10, 0, 0), outputs[1]);
            // In case 2, Fx(-0.00) is its zero FZ negated, and the text must match down to each
            // space and comma.
            Assert.Equal(new[]
            {
                "工况编号:1: Fx(-3.00), Fy(-1.00),Fz(20.00),Mx(0.00),My(0.00),Mz(0.00)",
                "工况编号:2: Fx(-0.00), Fy(0.50),Fz(18.00),Mx(0.00),My(0.00),Mz(0.00)",
            }, (List<string>)outputs[2]);
        }

        [Fact]
        public void GetLoadCardGivesEachCaseItsLoadCase()
        {
            CaesarJoint joint = Read(Workbooks.Write(".xlsx", Summary), 10)[0];
            var operating = new NSLoadCaseDetails();
            var sustained = new NSLoadCaseDetails();

            object[] outputs = DataDelivery.Run(new GetLoadCard(), joint, new List<int> { 2, 1 }, new List<NSLoadCaseDetails> { sustained, operating }).Outputs;

            Assert.Equal(joint.Location, outputs[0]);
            var loads = ((List<object>)outputs[1]).Cast<NSJointLoad>().ToList();
            // NSJointLoad has no Equals, so these compare references: the card hands out the
            // joint's own loads with LoadCase set on them.
            Assert.Equal(new[] { joint.Loads[2], joint.Loads[1] }, loads);
            Assert.Equal(new[] { sustained, operating }, loads.Select(l => l.LoadCase));
        }

        [Fact]
        public void GetLoadCardGivesExtraCaseNumbersTheLastLoadCaseAndSkipsCasesTheJointLacks()
        {
            CaesarJoint joint = Read(Workbooks.Write(".xlsx", Summary), 10)[0];
            var operating = new NSLoadCaseDetails();
            var sustained = new NSLoadCaseDetails();

            // Case 1 gets operating, case 5 is not in the joint and is skipped, and case 2 sits at
            // position 2, past the two load cases, so it gets the last one, sustained.
            object[] outputs = DataDelivery.Run(new GetLoadCard(), joint, new List<int> { 1, 5, 2 }, new List<NSLoadCaseDetails> { operating, sustained }).Outputs;

            var loads = ((List<object>)outputs[1]).Cast<NSJointLoad>().ToList();
            Assert.Equal(new[] { joint.Loads[1], joint.Loads[2] }, loads);
            Assert.Equal(new[] { operating, sustained }, loads.Select(l => l.LoadCase));
        }
    }
}
