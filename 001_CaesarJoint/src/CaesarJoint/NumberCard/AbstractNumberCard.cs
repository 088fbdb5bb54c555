/*
 * Strips every non-digit character from the input string and outputs the remaining digits as one
 * integer.
 */
using ProjectPenguin.Cards;
using ProjectPenguin.Cards.Enums;
using ProjectPenguin.Cards.ProcessorCardHelpers;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace CaesarJointCard
{
    public class AbstractNumberCard : ProcessorCardBase
    {

        public AbstractNumberCard() : base(
                 /*英文名称*/  "提取数字",
                 /*中文名称*/  "提取数字",
                 /*抽象性描述*/"提取数字",
                 /*功能分册*/  "管道节点荷载匹配用",
                 /*功能分类*/  "自定义"
                 )
        { }


        /// <summary>
        /// 组件的GUID
        /// </summary>
        public override Guid CardGuid
        {
            get { return Guid.Parse("{82898407-AC75-4321-BC50-2880F5B78CD3}"); }
        }

        protected override void AddInputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(string), "字符串", "字符串", "字符串", DataProcessingMode.List);
        }

        protected override void AddOutputSideDataCards(IDataCardEmbedmentHelper helper)
        {
            helper.AddWellKnownTypeOfDataCard(typeof(int), "数字", "数字", "数字", DataProcessingMode.List);
        }


        public override void Build(IDataDelivery idd)
        {
            string strvalue = "";
            if (!idd.GetDataItem(0, ref strvalue))
                return;
            // Signs and decimal points are removed along with letters, so "节点-12A3" becomes "123"
            // and "-1.5" becomes "15".
            string str = Regex.Replace(strvalue, "[^0-9]+", "");//去掉字符串中所有非数字字符
            int result;
            // If no digits remain, or they exceed the int range, TryParse fails and result is 0,
            // which is still output.
            int.TryParse(str, out result);
            idd.SetDataItem(0, result);
        }
    }
}
