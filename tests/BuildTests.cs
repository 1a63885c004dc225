using CALLAZA.REGPOKLADNA;
using Xunit;

namespace CALLAZA.Tests
{
    public class BuildTests
    {
        [Fact]
        public void HDInfoStartsAtRegisterNumber()
        {
            Assert.Equal(0, (int)CALLAZA_e_HDInfo.LCisPokl);
        }
    }
}
