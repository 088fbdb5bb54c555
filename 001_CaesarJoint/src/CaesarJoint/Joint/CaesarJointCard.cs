/*
 * Builds a list of CaesarJoint objects from input IDs and positions, then fills in each joint's
 * per-case loads from an Excel workbook. Build pairs the ID list with the point list to create the
 * joints. It then reads the workbook path and hands the same list to XlsReader. ReadLoadsExcel
 * adds loads into those joint objects, and reader.Joints, the same list, is the output.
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
    public class CaesarJointCard : ProcessorCardBase
    {
        public CaesarJointCard() : base(
              /*英文名称*/  "CaesarJoint1",
              /*中文名称*/   "CaesarJoint1",
              /*抽象性描述*/"CaesarJoint1",
              /*功能分册*/   "管道节点荷载匹配用",
              /*功能分类*/   "自定义"
              )
        { }
        /// <summary>
        /// 组件的GUID
        /// </summary>
        public override Guid CardGuid
        {
            get { return Guid.Parse("{BB92BA29-8AA9-4147-B8D6-8208F695A88B}"); }
        }

        protected override void AddInputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(int), "ID", "ID", "ID", DataProcessingMode.Item);
            helper.AddWellKnownTypeOfDataCard(typeof(Point3d), "位置", "位置", "位置", DataProcessingMode.Item);
            helper.AddWellKnownTypeOfDataCard(typeof(string), "荷载Excel路径", "Excel文件路径", "Excel文件路径", DataProcessingMode.List);


        }

        protected override void AddOutputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(CaesarJoint), "CaesarJoint", "CaesarJoint", "CaesarJoint", DataProcessingMode.Item);
        }

        public override void Build(IDataDelivery idd)
        {
            //获取输入数据
            List<int> ids = new List<int>();
            List<Point3d> points = new List<Point3d>();
            if (!idd.GetDataList(0, ids))
                return;
            if (!idd.GetDataList(1, points))
                return;
            List<CaesarJoint> joints = new List<CaesarJoint>();
            // IDs and points are paired by index, and the longer list's extras are dropped: 5 IDs
            // and 3 points give 3 joints.
            int len1 = Math.Min(ids.Count, points.Count);
            //1.读取节点数
            for (int i = 0; i < len1; i++)
            {
                joints.Add(new CaesarJoint(ids[i], points[i]));
            }
            //2.填入荷载
            string path = "";
            // If the path can't be read, Build returns and nothing is output, even though the
            // joints were already created.
            if (!idd.GetDataItem(2, ref path))
                return;
            // With an empty joint list, XlsReader leaves its getId flag false, so ReadLoadsExcel
            // returns without opening the file and an empty list is output.
            XlsReader reader = new XlsReader(joints);
            reader.ReadLoadsExcel(path);

            //3.输出结果
            idd.SetDataList(0, reader.Joints);
        }
    }
}
