/*
 * Lays out secondary beams across the frame beams of a bent model at a chosen spacing in one
 * direction, with optional filters for standard floors and exclusion regions. Build reads the
 * inputs by their registration index and gives up if the model or the direction toggle is missing.
 * It then sets up a SubBeamGenerator, calls SplitFrameBeams and writes each floor's lines and the
 * floor itself to the same branch index of two outputs.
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
    public class SetSubBeamCard : ProcessorCardBase
    {
        public SetSubBeamCard() : base(
            "布置次梁",
            "布置次梁",
            "依据一些参数自动布置次梁",
            "排架自动化",
            "自定义")
        {

        }

        public override System.Guid CardGuid { get => System.Guid.Parse("{06B4B9D2-4639-4820-BD87-4CE9B9C8D783}"); }

        protected override void AddInputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(NSModel), "模型", "模型", "原模型，建议只保留主框梁", DataProcessingMode.Item);
            // Unlike the joint-based card, Build requires this toggle to be read and returns if it
            // is not.
            helper.AddInputSideClickableBooleanCardEx("X向", false, "Y向", "X向", false, DataProcessingMode.Item, ClickableMode.Preview);
            // Spacing is unsigned, so no negative values are possible. The 3000 default is also
            // the local seed in Build.
            helper.AddWellKnownTypeOfDataCard(typeof(uint), "大致间距", "大致间距", "划分次梁的大致间距，最终间距会调整为在此值上下浮动的整数", DataProcessingMode.Item
                , 3000).IsOptional = true;
            helper.AddWellKnownTypeOfDataCard(typeof(NSStdFloor), "标准层", "标准层", "输入指定的标准层进行操作，可不填，默认为全楼", DataProcessingMode.List,null).IsOptional = true;
            helper.AddWellKnownTypeOfDataCard(typeof(Brep), "剔除区域", "剔除区域", "在输入的范围内不进行次梁划分，可不填，默认全楼划分", DataProcessingMode.List,null).IsOptional = true;
        }

        protected override void AddOutputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(LineCurve), "次梁线", "次梁线", "次梁轴线", DataProcessingMode.List);
            helper.AddWellKnownTypeOfDataCard(typeof(NSStdFloor), "标准层", "标准层", "在数据结构上与上面的构件出口匹配", DataProcessingMode.List);
        }

        public override void Build(IDataDelivery idd)
        {
            NSModel model = null;
            if (!idd.GetDataItem(0, ref model))
                return;
            SubBeamGenerator sbg = new SubBeamGenerator(model);
            // A model that is not reported as a bent yields no output.
            if (!sbg.IsBent)
                return;
            bool isY = false;
            if (!idd.GetDataItem(1, ref isY))
                return;
            uint spacing = 3000;
            // No lower bound is checked here; the value read goes straight to Spacing.
            idd.GetDataItem(2,ref spacing);
            sbg.IsX = !isY;
            sbg.Spacing = spacing;
            List<NSStdFloor> stds = new List<NSStdFloor>();
            List<Brep> breps = new List<Brep>();
            idd.GetDataList(3, stds);
            idd.GetDataList(4, breps);
            // Empty filter lists are replaced by null before the call.
            if (stds.Count == 0)
                stds = null;
            if (breps.Count == 0)
                breps = null;
            
            // Returns a map from each standard floor to its sub-beam lines.
            var dic = sbg.SplitFrameBeams(stds, breps);
            DataContainer<LineCurve> lines = new DataContainer<LineCurve>();
            DataContainer<NSStdFloor> stdFloorDc = new DataContainer<NSStdFloor>();
            int i = 0;
            // i is advanced after both adds, so entry n fills branch n in both containers and the
            // floor output mirrors the line output.
            foreach (var kvp in dic)
            {
                Cindex ci = new Cindex(i);
                lines.Add(ci, kvp.Value);
                stdFloorDc.Add(ci, new List<NSStdFloor>() { kvp.Key });
                i++;
            }
            idd.SetDataContainer(0, lines);
            idd.SetDataContainer(1, stdFloorDc);
        }
    }
}
