/*
 * Tests the two cards that lay out sub-beams over slabs. SetSubBeamCard spaces parallel sub-beams
 * across each slab, and SetSubBeamByJointCard lays them out the same way and then adjusts them to
 * given joints. Models builds each model in code, and DataDelivery.Run passes the inputs by
 * position: the model, then (for the joint card) the joints and a tolerance, then the direction
 * flag, the spacing and, optionally, a storey and a region. Results come back as DataContainer
 * trees whose branch indexes follow the storeys.
 */
using System.Collections.Generic;
using System.Linq;
using NSDataContainer;
using NSFramework.NSElement;
using NSFramework.NSModel;
using NSGeo.Geometry;
using ProjectPenguin.Cards;
using SubBeamLayout;
using Xunit;

namespace Tests
{
    public class SubBeamTests
    {
        /// <summary>
        /// This is a 6000 by 9000 rectangle as x, y pairs; at a spacing of 3000 it fits sub-beams
        /// along X at y 3000 and 6000, and one along Y at x 3000.
        /// </summary>
        static readonly double[] Bay = { 0, 0, 6000, 0, 6000, 9000, 0, 9000 };

        /// <summary>
        /// The casts and the branch lookup throw when an output is null or the branch is missing,
        /// so a wrong result fails the test here.
        /// </summary>
        static List<Line> Lines(object tree, int branch = 0)
            => ((DataContainer<LineCurve>)tree)[new Cindex(branch)].Select(c => c.Line).ToList();

        [Fact]
        public void SetSubBeamCardLaysSubBeamsAcrossTheSlabInEitherDirection()
        {
            NSModel model = Models.Frame(true, 0);
            model.AddSlab(0, Bay);

            // False is expected to give sub-beams along X stepped in Y, and true gives them along
            // Y stepped in X.
            object[] x = DataDelivery.Run(new SetSubBeamCard(), model, false, 3000).Outputs;
            object[] y = DataDelivery.Run(new SetSubBeamCard(), model, true, 3000).Outputs;

            Assert.Equal(new[] { 3000.0, 6000.0 }, Lines(x[0]).Select(l => l.FromY).OrderBy(v => v));
            // The ends are sorted because the test does not fix which way a line runs.
            Assert.All(Lines(x[0]), l => Assert.Equal(new[] { 0.0, 6000.0 }, new[] { l.FromX, l.To.X }.OrderBy(v => v)));
            Assert.Same(model.StdFloors[0], ((DataContainer<NSStdFloor>)x[1])[new Cindex(0)].Single());
            Line across = Lines(y[0]).Single();
            Assert.Equal((3000.0, 3000.0), (across.FromX, across.To.X));
            Assert.Equal(new[] { 0.0, 9000.0 }, new[] { across.FromY, across.To.Y }.OrderBy(v => v));
        }

        [Theory]
        [InlineData(new double[] { 0, 0, 9000, 0, 9000, 3000, 4000, 3000, 4000, 9000, 0, 9000 })]
        [InlineData(new double[] { 0, 0, 0, 9000, 4000, 9000, 4000, 3000, 9000, 3000, 9000, 0 })]
        public void AnLShapedSlabGetsSubBeamsWhicheverWayItsOutlineRuns(double[] outline)
        {
            NSModel model = Models.Frame(true, 0);
            model.AddSlab(0, outline);

            List<Line> lines = Lines(DataDelivery.Run(new SetSubBeamCard(), model, false, 3000).Outputs[0]);

            Assert.Equal(new[] { 3000.0, 6000.0 }, lines.Select(l => l.FromY).OrderBy(v => v));
            Assert.All(lines, l => Assert.Equal((0.0, 9000.0), (l.FromX, l.To.X)));
        }

        [Fact]
        public void HoleMidAndExcludedSlabsAndStoreysLeftOutGetNoSubBeams()
        {
            NSModel model = Models.Frame(true, 0, 4000);
            model.AddSlab(0, Bay);
            // A slab marked as a hole, one marked as mid, and one lying inside the region below
            // all get no sub-beams.
            model.AddSlab(0, 10000, 0, 16000, 0, 16000, 9000, 10000, 9000).RoomIsHole = true;
            model.AddSlab(0, 20000, 0, 26000, 0, 26000, 9000, 20000, 9000).SlabIsMid = true;
            model.AddSlab(0, 30000, 0, 36000, 0, 36000, 9000, 30000, 9000);
            model.AddSlab(1, Bay);
            // The region encloses the slab at x 30000 to 36000 in plan, with 1000 to spare on each
            // side.
            var region = new Brep(new[] { new Point3d(29000, -1000, 0), new Point3d(37000, -1000, 0), new Point3d(37000, 10000, 0), new Point3d(29000, 10000, 0) });

            // Inputs 3 and 4 are the one storey to lay out and the region whose slabs are left
            // out.
            object[] outputs = DataDelivery.Run(new SetSubBeamCard(), model, false, 3000, model.StdFloors[0], region).Outputs;

            // The tree has a single branch, so storey 1, which was not given, gets nothing.
            Assert.Single((DataContainer<LineCurve>)outputs[0]);
            Assert.Equal(new[] { 3000.0, 6000.0 }, Lines(outputs[0]).Select(l => l.FromY).OrderBy(v => v));
            Assert.All(Lines(outputs[0]), l => Assert.InRange(l.FromX, 0, 6000));
        }

        [Fact]
        public void AModelWithoutColumnsGivesNothing()
        {
            NSModel model = Models.Frame(false, 0);
            model.AddSlab(0, Bay);
            var joints = new List<NSJoint> { new NSJoint(model.StdFloors[0], new Point3d(1000, 3050, 0)) };

            // With no columns in the model, neither card sets any output, so all outputs stay
            // null.
            Assert.All(DataDelivery.Run(new SetSubBeamCard(), model, false, 3000).Outputs, Assert.Null);
            Assert.All(DataDelivery.Run(new SetSubBeamByJointCard(), model, joints, 200, false, 3000).Outputs, Assert.Null);
        }

        [Fact]
        public void SetSubBeamByJointCardSnapsJointsMovesSubBeamsAndAddsSecondarySubBeams()
        {
            NSModel model = Models.Frame(true, 0);
            model.AddSlab(0, Bay);
            NSStdFloor storey = model.StdFloors[0];
            // This joint is 0.5 off the edge at x 6000.
            var onBeam = new NSJoint(storey, new Point3d(6000.5, 7000, 0));
            // This joint is 50 off the sub-beam at y 3000.
            var nearSubBeam = new NSJoint(storey, new Point3d(1000, 3050, 0));
            // This joint is 150 off the sub-beam at y 6000, inside the tolerance of 200.
            var withinTolerance = new NSJoint(storey, new Point3d(2000, 5850, 0));
            // This joint is 1500 from both sub-beams, well outside the tolerance.
            var far = new NSJoint(storey, new Point3d(3000, 4500, 0));

            object[] outputs = DataDelivery.Run(new SetSubBeamByJointCard(), model,
                new List<NSJoint> { onBeam, nearSubBeam, withinTolerance, far }, 200, false, 3000).Outputs;

            // The edge joint and the joint 50 off are snapped onto their lines, while the other
            // two keep their places; the joints stay in input order.
            Assert.Equal(new[] { new Point3d(6000, 7000, 0), new Point3d(1000, 3000, 0), new Point3d(2000, 5850, 0), new Point3d(3000, 4500, 0) },
                ((DataContainer<NSJoint>)outputs[0])[new Cindex(0)].Select(j => j.Location));
            // The input joint keeps its location, so the tree holds other joint objects.
            Assert.Equal(new Point3d(1000, 3050, 0), nearSubBeam.Location);
            // The sub-beam at 6000 moves to the joint at 5850, while the one at 3000 stays.
            Assert.Equal(new[] { 3000.0, 5850.0 }, Lines(outputs[1]).Select(l => l.FromY).OrderBy(v => v));
            Line secondary = Lines(outputs[2]).Single();
            // The secondary sub-beam runs at the far joint's x, from the moved sub-beam down to
            // the one at 3000.
            Assert.Equal((new Point3d(3000, 5850, 0), new Point3d(3000, 3000, 0)), (secondary.From, secondary.To));
            Assert.Same(storey, ((DataContainer<NSStdFloor>)outputs[3])[new Cindex(0)].Single());
        }

        [Fact]
        public void ASubBeamMovedOntoAJointEndsOnASlantedEdge()
        {
            NSModel model = Models.Frame(true, 0);
            // The right edge slants from (6000, 0) to (8000, 9000).
            model.AddSlab(0, 0, 0, 6000, 0, 8000, 9000, 0, 9000);
            var joints = new List<NSJoint> { new NSJoint(model.StdFloors[0], new Point3d(2000, 5850, 0)) };

            List<Line> lines = Lines(DataDelivery.Run(new SetSubBeamByJointCard(), model, joints, 200, false, 3000).Outputs[1]);

            Line moved = lines.Single(l => l.FromY == 5850);
            Assert.Equal((0.0, 5850.0), (moved.FromX, moved.FromY));
            // The end lies on the slanted edge: 6000 + 2000 × 5850 / 9000 = 7300, checked to six
            // decimal places.
            Assert.Equal(7300, moved.To.X, 6);
            Assert.Equal(5850, moved.To.Y, 6);
        }

        [Fact]
        public void ASlabWithNoEdgeAlongTheGridLeavesTheOtherSlabsTheirSubBeams()
        {
            NSModel model = Models.Frame(true, 0);
            model.AddSlab(0, Bay);
            // None of this hexagon's edges is parallel to X or Y.
            model.AddSlab(0, 20000, 0, 23000, 1000, 24000, 4000, 22000, 6000, 19000, 5000, 18000, 2000);
            var joints = new List<NSJoint> { new NSJoint(model.StdFloors[0], new Point3d(1000, 3050, 0)) };

            object[] byJoints = DataDelivery.Run(new SetSubBeamByJointCard(), model, joints, 200, false, 3000).Outputs;

            Assert.Equal(new[] { 3000.0, 6000.0 }, Lines(DataDelivery.Run(new SetSubBeamCard(), model, false, 3000).Outputs[0]).Select(l => l.FromY).OrderBy(v => v));
            // Only 3000 and 6000 come out, so the hexagon adds no lines and does not stop the
            // bay's.
            Assert.Equal(new[] { 3000.0, 6000.0 }, Lines(byJoints[1]).Select(l => l.FromY).OrderBy(v => v));
        }

        [Fact]
        public void JointsGoToTheStoreyAtTheirLevel()
        {
            NSModel model = Models.Frame(true, 0, 4000);
            model.AddSlab(0, Bay);
            model.AddSlab(1, Bay);
            // The upper storey's joint is listed first, to show that branches do not follow the
            // input order.
            var joints = new List<NSJoint>
            {
                new NSJoint(model.StdFloors[1], new Point3d(1000, 5950, 4000)),
                new NSJoint(model.StdFloors[0], new Point3d(1000, 3050, 0)),
            };

            object[] outputs = DataDelivery.Run(new SetSubBeamByJointCard(), model, joints, 200, false, 3000).Outputs;

            var adjusted = (DataContainer<NSJoint>)outputs[0];
            // Branch 0 holds the joint at level 0, snapped from 3050 to 3000.
            Assert.Equal(new Point3d(1000, 3000, 0), adjusted[new Cindex(0)].Single().Location);
            // Branch 1 holds the joint at 4000, snapped from 5950 up to 6000.
            Assert.Equal(new Point3d(1000, 6000, 4000), adjusted[new Cindex(1)].Single().Location);
            // There is one storey per branch, in the model's storey order.
            Assert.Equal(model.StdFloors, ((DataContainer<NSStdFloor>)outputs[3]).Values.Select(b => b.Single()));
        }

        [Fact]
        public void ASpacingUnder50LogsAWarningAndSetsNothing()
        {
            NSModel model = Models.Frame(true, 0);
            model.AddSlab(0, Bay);
            var joints = new List<NSJoint> { new NSJoint(model.StdFloors[0], new Point3d(1000, 3050, 0)) };

            // A spacing of 40 is below the least spacing of 50 allowed.
            DataDelivery run = DataDelivery.Run(new SetSubBeamByJointCard(), model, joints, 200, false, 40);

            // The Warning prefix comes from the host's log format, and the card logs just this one
            // message.
            Assert.Equal(new[] { "Warning: 间距过小" }, run.Messages);
            Assert.All(run.Outputs, Assert.Null);
        }
    }
}
