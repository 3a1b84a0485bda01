/*
 * Checks that DongShinChillerMock, activated with the default config, returns from each getter the
 * value last given to its setter, and reports SetCooling as a cooling status of 0 or 1.
 */
using Xunit;

namespace AuroraChiller.Tests
{
    public class DongShinChillerMockTests
    {
        [Fact]
        public void ReadsBackWhatWasSet()
        {
            var chiller = new DongShinChillerMock("mock");
            Assert.Equal(0, chiller.Activate(DongShinChillerBase.Config.CreateDefault()));

            Assert.True(chiller.SetTargetTemp(21.5));
            Assert.True(chiller.SetLowTemp1(-3));
            Assert.True(chiller.SetLowTemp2(-6));
            Assert.True(chiller.SetHighTemp1(30));
            Assert.True(chiller.SetHighTemp2(35));

            Assert.Equal(21.5, chiller.GetTargetTemp());
            Assert.Equal(-3, chiller.GetLowTemp1());
            Assert.Equal(-6, chiller.GetLowTemp2());
            Assert.Equal(30, chiller.GetHighTemp1());
            Assert.Equal(35, chiller.GetHighTemp2());

            chiller.SetCooling(false);
            Assert.Equal(0, chiller.GetCoolingOnStatus());
            chiller.SetCooling(true);
            Assert.Equal(1, chiller.GetCoolingOnStatus());
            // A second read gives the same status, so a read leaves the status unchanged.
            Assert.Equal(1, chiller.GetCoolingOnStatus());
        }
    }
}
