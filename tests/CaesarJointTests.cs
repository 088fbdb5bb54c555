using CaesarJointCard;
using ProjectPenguin.Cards;
using Xunit;

namespace Tests
{
    public class CaesarJointTests
    {
        [Fact]
        public void AbstractNumberCardGivesTheDigitsOfATextAsOneNumber()
        {
            Assert.Equal(123, DataDelivery.Run(new AbstractNumberCard(), "节点123号").Outputs[0]);
            Assert.Equal(0, DataDelivery.Run(new AbstractNumberCard(), "节点").Outputs[0]);
        }
    }
}
