/*
 * Turns one CaesarJoint back into its parts for checking the data: its ID, its location, and one
 * readable text line per load case. Each line holds the case number and the six force and moment
 * components, formatted to two decimals. ReadSheetData_Load sets only Fx, Fy and Fz, so the moment
 * values show whatever the NSJointLoad object holds for them.
 */
using ProjectPenguin.Cards;
using ProjectPenguin.Cards.Enums;
using ProjectPenguin.Cards.ProcessorCardHelpers;
using System;
using System.Collections.Generic;
using CaesarExcelReader;
using NSGeo.Geometry;
using NSFramework.NSElement;
namespace CaesarJointCard
{
    public class DisassembleCaesarJointCard : ProcessorCardBase
    {

        public DisassembleCaesarJointCard() : base(
              /*英文名称*/  "分解CaesarJoint",
              /*中文名称*/   "分解CaesarJoint",
              /*抽象性描述*/"数据检查",
              /*功能分册*/   "管道节点荷载匹配用",
              /*功能分类*/   "自定义"
              )
        { }
        private static Guid _guid = Guid.Parse("{F814A842-AC11-44F2-8DEA-13E085480D93}");
        public override Guid CardGuid => _guid;

        protected override void AddInputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(CaesarJoint), "CaesarJoint", "CaesarJoint", "", DataProcessingMode.List);
        }

        protected override void AddOutputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(int), "ID", "ID", "节点编号", DataProcessingMode.List);
            helper.AddWellKnownTypeOfDataCard(typeof(Point3d), "点", "点", "节点所在位置", DataProcessingMode.List);
            helper.AddWellKnownTypeOfDataCard(typeof(List<string>), "工况&荷载", "工况&荷载", "", DataProcessingMode.List);

        }

        public override void Build(IDataDelivery idd)
        {
            CaesarJoint joint = null;
            if (!idd.GetDataItem(0, ref joint))
                return;
            // GetDataItem can succeed and still yield null, so this guard stops before any output
            // is set.
            if (joint == null)
                return;
            idd.SetDataItem(0, joint.ID);
            idd.SetDataItem(1, joint.Location);
            // The internal field and the public Loads property return the same dictionary, keyed
            // by load-case number.
            Dictionary<int, NSJointLoad> loads = joint.loads;
            List<string> strings = new List<string>();
            foreach (KeyValuePair<int, NSJointLoad> kvp in loads)
            {
                // "f2" rounds to two decimals using the current culture, so 1.236 becomes "1.24"
                // and the decimal separator may vary by culture.
                string fx_str = kvp.Value.Fx.ToString("f2");
                string fy_str = kvp.Value.Fy.ToString("f2");
                string fz_str = kvp.Value.Fz.ToString("f2");
                string mx_str = kvp.Value.Mx.ToString("f2");
                string my_str = kvp.Value.My.ToString("f2");
                string mz_str = kvp.Value.Mz.ToString("f2");
                string str = string.Format("工况编号:{0}: Fx({1}), Fy({2}),Fz({3}),Mx({4}),My({5}),Mz({6})",
                    kvp.Key, fx_str, fy_str, fz_str, mx_str, my_str, mz_str);
                strings.Add(str);
            }
            // The whole list goes out as a single item on an output whose type is List<string>, so
            // one joint gives one list of lines.
            idd.SetDataItem(2, strings);
        }
    }
}
