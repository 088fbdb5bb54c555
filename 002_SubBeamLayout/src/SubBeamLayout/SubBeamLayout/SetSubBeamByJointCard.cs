/*
 * Lays out secondary beams on a bent model using user-supplied joints and returns the adjusted
 * joints, two sets of beam lines and the matching standard floors. Build reads the inputs by the
 * index they were registered at, stops early on any missing required input, copies the settings
 * onto a SubBeamGenerator and calls SplitFrameBeamsByJoints once. Its per-floor result is spread
 * over three output containers that share one branch index per floor, so each floor's lines and
 * the floor itself line up.
 */
using System;
using System.Collections.Generic;

using ProjectPenguin.Cards;
using ProjectPenguin.Cards.ProcessorCardHelpers;
using ProjectPenguin.Cards.Enums;

using NSGeo;
using NSGeo.Geometry;

using NSFramework;
using NSFramework.NSModel;
using NSFramework.NSElement;

using NSDataContainer;

namespace SubBeamLayout
{
    public class SetSubBeamByJointCard : ProcessorCardBase
    {
        public SetSubBeamByJointCard() : base(
            "依据节点布置次梁",
            "依据节点布置次梁",
            "依据输入的节点，布置次梁，同时根据误差调整节点，使节点吸附到附近的梁线上",
            "排架自动化",
            "自定义")
        {

        }

        public override System.Guid CardGuid { get => System.Guid.Parse("{97D2F7E2-2717-4C8E-A329-23764FDB4BC6}"); }

        /// <summary>
        /// Registration order fixes the indices Build reads: 0 model, 1 joints, 2 tolerance, 3
        /// direction toggle, 4 spacing, 5 standard floors, 6 exclusion regions.
        /// </summary>
        protected override void AddInputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(NSModel), "模型", "模型", "原模型，建议只保留主框梁", DataProcessingMode.Item);
            helper.AddWellKnownTypeOfDataCard(typeof(NSJoint), "节点", "节点", "原节点", DataProcessingMode.List);
            // The default of 200 matches the value Build seeds into its local before reading this
            // input.
            helper.AddWellKnownTypeOfDataCard(typeof(int), "吸附阈值", "吸附阈值", "根据此阈值t以及节点到附近的梁线的距离D，当D<=t/2 时，节点吸附到梁上；当t/2<D<=t，次梁吸附到节点上,当D>t，布置垂直向的二级次梁", DataProcessingMode.Item 
               , 200).IsOptional = true;
            // The toggle yields true for the Y direction. Build stores its negation as IsX.
            helper.AddInputSideClickableBooleanCardEx("X向", false, "Y向", "X向", false, DataProcessingMode.Item, ClickableMode.Preview);
            helper.AddWellKnownTypeOfDataCard(typeof(int), "大致间距", "大致间距", "划分次梁的大致间距，最终间距会调整为在此值上下浮动的整数", DataProcessingMode.Item
                , 1500).IsOptional = true;
            helper.AddWellKnownTypeOfDataCard(typeof(NSStdFloor), "标准层", "标准层", "输入指定的标准层进行操作，可不填，默认为全楼", DataProcessingMode.List).IsOptional = true;
            helper.AddWellKnownTypeOfDataCard(typeof(Brep), "剔除区域", "剔除区域", "在输入的范围内不进行次梁划分，可不填，默认全楼划分", DataProcessingMode.List).IsOptional = true;
            
        }

        protected override void AddOutputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(NSJoint), "节点", "节点", "调整后的节点", DataProcessingMode.Tree);
            helper.AddWellKnownTypeOfDataCard(typeof(LineCurve), "次梁线", "次梁线", "次梁线", DataProcessingMode.Tree);
            helper.AddWellKnownTypeOfDataCard(typeof(LineCurve), "二级次梁线", "二级次梁线", "二级次梁线", DataProcessingMode.Tree);
            helper.AddWellKnownTypeOfDataCard(typeof(NSStdFloor), "标准层", "标准层", "在数据结构上与上面的构件出口匹配", DataProcessingMode.Tree);
        }

        public override void Build(IDataDelivery idd)
        {
            NSModel model = null;
            if (!idd.GetDataItem(0, ref model))
                return;
            SubBeamGenerator sbg = new SubBeamGenerator(model);
            // A model that SubBeamGenerator does not report as a bent produces no output at all.
            if (!sbg.IsBent)
                return;
            List<NSJoint> joints = new List<NSJoint>();
            if (!idd.GetDataList(1, joints))
                return;
            if (joints == null)
                return;
            if (joints.Count == 0)
                return;
            int tolerance = 200;
            bool isY = false;
            int spacing = 1500;
            // The results of these three reads are not checked, so these inputs can never stop the
            // build; the locals are seeded with the same defaults the inputs declare.
            idd.GetDataItem(2, ref tolerance);

            idd.GetDataItem(3, ref isY);
            idd.GetDataItem(4, ref spacing);
            // This check runs before Math.Abs below, so a negative spacing such as -1500 also
            // triggers the warning and returns; Abs therefore only ever sees values of 50 or more.
            if (spacing < 50)
            {
                LogMessage(BuildLogLevel.Warning, "间距过小");
                return;
            }
            // Tolerance gets no such check, so -200 simply becomes 200.
            sbg.Tolerance = Math.Abs(tolerance);
            sbg.IsX = !isY;
            sbg.Spacing = Math.Abs(spacing);
            List<NSStdFloor> stds = new List<NSStdFloor>();
            List<Brep> breps = new List<Brep>();
            idd.GetDataList(5, stds);
            idd.GetDataList(6, breps);
            // Empty optional lists are passed on as null, not as empty lists.
            if (stds.Count == 0)
                stds = null;
            if (breps.Count == 0)
                breps = null;
            
            DataContainer<LineCurve> beams = new DataContainer<LineCurve>();
            DataContainer<LineCurve> subBeams = new DataContainer<LineCurve>();
            DataContainer<NSStdFloor> stdFloorDc = new DataContainer<NSStdFloor>();
         
            // Returns a map from standard floor to a pair of line lists: index 0 is written to the
            // sub-beam output and index 1 to the secondary sub-beam output. The adjusted joints
            // come back through jts.
            var stdLinesDic = sbg.SplitFrameBeamsByJoints(joints, out var jts,stds, breps);
            int k = 0;
           
            // k rises by one per floor, so the first floor's lines and the floor itself all land
            // on branch 0, the next on branch 1, and so on.
            foreach (var kvp in stdLinesDic)
            {
                Cindex ci = new Cindex(k++);
                beams.Add(ci, kvp.Value[0]);
                subBeams.Add(ci, kvp.Value[1]);
                stdFloorDc.Add(ci, new List<NSStdFloor>() { kvp.Key });
            }
            // The joint container is written exactly as the generator produced it, not re-indexed
            // by k.
            idd.SetDataContainer(0, jts);
            idd.SetDataContainer(1, beams);
            idd.SetDataContainer(2, subBeams);
            idd.SetDataContainer(3, stdFloorDc);
           
        }
    }

    

}
