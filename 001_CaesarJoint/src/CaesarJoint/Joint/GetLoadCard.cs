/*
 * Picks the loads for chosen case numbers out of one CaesarJoint and attaches a load-case
 * description to each. It outputs the joint's location and the matched loads. Case IDs and
 * load-case details are paired by index. When there are more IDs than details, the last detail is
 * reused for the remaining IDs. IDs the joint has no load for are skipped, so the output can be
 * shorter than the ID list and its positions no longer match it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ProjectPenguin.Cards;
using NSGeo.Geometry;
using NSFramework.NSElement;
using CaesarExcelReader;

using ProjectPenguin.Cards.ProcessorCardHelpers;
using ProjectPenguin.Cards.Enums;

namespace CaesarJointCard
{
    public class GetLoadCard : ProcessorCardBase
    {
        public GetLoadCard() : base(
             /*英文名称*/  "CaesarJoint2",
             /*中文名称*/   "CaesarJoint2",
             /*抽象性描述*/"CaesarJoint2",
             /*功能分册*/   "管道节点荷载匹配用",
             /*功能分类*/   "自定义"
             )
        { }
        /// <summary>
        /// 组件的GUID
        /// </summary>
        public override Guid CardGuid
        {
            get { return Guid.Parse("{3FCA55E9-FBE7-432F-9D4F-EBD836DE8073}"); }
        }

        protected override void AddInputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(CaesarJoint), "CaesarJoint", "CaesarJoint", "", DataProcessingMode.List);
            helper.AddWellKnownTypeOfDataCard(typeof(int), "工况编号", "工况编号", "工况编号", DataProcessingMode.Item);
            helper.AddWellKnownTypeOfDataCard(typeof(NSLoadCaseDetails), "自定义工况", "自定义工况", "自定义工况", DataProcessingMode.Item);
        }

        protected override void AddOutputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(Point3d), "位置", "位置", "位置", DataProcessingMode.List);
            helper.AddWellKnownTypeOfDataCard(typeof(List<object>), "荷载", "荷载", "荷载", DataProcessingMode.List);
        }

        public override void Build(IDataDelivery idd)
        {
            CaesarJoint caesarJoint = null;
            List<int> caseIds = new List<int>();
            List<NSLoadCaseDetails> loadCases = new List<NSLoadCaseDetails>();
            if (!idd.GetDataItem(0, ref caesarJoint))
                return;
            // GetDataItem can succeed with a null joint; returning here leaves both outputs unset.
            if (caesarJoint == null)
                return;
            if (!idd.GetDataList(1, caseIds))
                return;
            if (!idd.GetDataList(2, loadCases))
                return;
            List<object> loads = new List<object>();

            // With no more IDs than details, each ID takes the detail at its own index and extra
            // details are ignored: IDs {1,2} with details {A,B,C} give 1→A and 2→B.
            if (caseIds.Count <= loadCases.Count)
            {
                for (int i = 0; i < caseIds.Count; i++)
                {
                    // Looking the key up first keeps the indexer from throwing for a case this
                    // joint never received from the workbook.
                    if (caesarJoint.Loads.ContainsKey(caseIds[i]))
                    {
                        var load = caesarJoint.Loads[caseIds[i]];
                        load.LoadCase = loadCases[i];
                        loads.Add(load);
                    }
                    else
                        continue;

                }
            }
            else
            {
                // With more IDs than details, the first loop pairs by index and the second gives
                // the last detail to every later ID: IDs {1,2,3} with details {A} give 1→A, 2→A
                // and 3→A.
                for (int i = 0; i < loadCases.Count; i++)
                {
                    if (caesarJoint.Loads.ContainsKey(caseIds[i]))
                    {
                        var load = caesarJoint.Loads[caseIds[i]];
                        load.LoadCase = loadCases[i];
                        loads.Add(load);
                    }
                    else
                        continue;
                }
                for (int i = loadCases.Count; i < caseIds.Count; i++)
                {
                    if (caesarJoint.Loads.ContainsKey(caseIds[i]))
                    {
                        var load = caesarJoint.Loads[caseIds[i]];
                        load.LoadCase = loadCases.Last();
                        loads.Add(load);
                    }
                    else
                        continue;
                }
            }
            // The location is output even when no case matched and the load list is empty.
            idd.SetDataItem(0, caesarJoint.Location);
            idd.SetDataItem(1, loads);
        }
    }
}
