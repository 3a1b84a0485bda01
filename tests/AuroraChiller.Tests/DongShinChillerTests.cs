/*
 * Drives DongShinChiller over a serial line to the StandInChiller held by the StandInLine class
 * fixture, so the tests can check the frames it logs and feed the values it answers with. xUnit
 * builds this class anew for each test, so the constructor activates a fresh chiller on the
 * fixture's DevicePort every time and Dispose deactivates it. The fixture and its value table are
 * shared by all the tests.
 */
using System;
using System.Collections.Generic;
using Aurora.Api.Devices;
using Xunit;

namespace AuroraChiller.Tests
{
    public class DongShinChillerTests : IClassFixture<StandInLine>, IDisposable
    {
        private readonly StandInLine _Line;
        private readonly DongShinChiller _Chiller = new DongShinChiller("dongshin");

        public DongShinChillerTests(StandInLine line)
        {
            _Line = line;
            var config = DongShinChillerBase.Config.CreateDefault();
            ((SerialConnConfig)config.ConnConfig).PortName = line.DevicePort;
            Assert.Equal(0, _Chiller.Activate(config));
        }

        public void Dispose()
        {
            _Chiller.Deactivate();
        }

        [Fact]
        public void CoolingOnAndOffIsReadBack()
        {
            Assert.True(_Chiller.SetCooling(true));
            Assert.Equal(1, _Chiller.GetCoolingOnStatus());
            Assert.True(_Chiller.SetCooling(false));
            Assert.Equal(0, _Chiller.GetCoolingOnStatus());
        }

        [Fact]
        public void TargetAndAlarmLimitsReachTheChillerWithTheirSign()
        {
            var frames = new List<string>();
            // The StandInChiller logs one line per frame answered, so the first five lines are the
            // five sets in order.
            _Line.Chiller.Log = line => frames.Add(line);

            Assert.True(_Chiller.SetTargetTemp(-5.25));
            Assert.True(_Chiller.SetLowTemp1(10.5));
            Assert.True(_Chiller.SetLowTemp2(8));
            Assert.True(_Chiller.SetHighTemp1(30.1));
            Assert.True(_Chiller.SetHighTemp2(-0.4));

            // -5.25 goes out rounded to one decimal as "-05.3" (sign, two digits, point, one
            // digit) and reads back as -5.3; likewise 8 goes out as "+08.0".
            Assert.Equal(-5.3, _Chiller.GetTargetTemp());
            Assert.Equal(10.5, _Chiller.GetLowTemp1());
            Assert.Equal(8, _Chiller.GetLowTemp2());
            Assert.Equal(30.1, _Chiller.GetHighTemp1());
            Assert.Equal(-0.4, _Chiller.GetHighTemp2());
            Assert.Equal(new[] { "dongshin set 2 -05.3", "dongshin set 3 +10.5", "dongshin set 4 +08.0", "dongshin set 5 +30.1", "dongshin set 6 -00.4" },
                frames.GetRange(0, 5));
        }

        [Fact]
        public void TemperatureThatDoesNotFitTheFieldIsRefused()
        {
            // 123.4 needs three integer digits where the frame has two, so the set returns false.
            Assert.False(_Chiller.SetTargetTemp(123.4));
        }

        [Fact]
        public void CurrentTemperatureAndErrorAreRead()
        {
            _Line.Chiller.DongShinValues[7] = 21.4;
            _Line.Chiller.DongShinValues[8] = 3;

            Assert.Equal(21.4, _Chiller.GetCurrentTemp());
            Assert.Equal(3, _Chiller.GetError());
        }

        [Fact]
        public void ReplyThatIsNotANumberGivesTheSentinel()
        {
            // NaN makes the StandInChiller send text that isn't a number; the getters then return
            // -1,000,000, as a double for the temperature and as an int for the error.
            _Line.Chiller.DongShinValues[7] = double.NaN;
            _Line.Chiller.DongShinValues[8] = double.NaN;

            Assert.Equal(-1e+06, _Chiller.GetCurrentTemp());
            Assert.Equal(-1000000, _Chiller.GetError());
        }

        [Fact]
        public void ClosedPortRefusesSetsAndReadsGiveTheSentinel()
        {
            // With the port closed, sets return false and gets return the same -1,000,000 value.
            _Chiller.Deactivate();

            Assert.False(_Chiller.SetTargetTemp(20));
            Assert.False(_Chiller.SetCooling(true));
            Assert.Equal(-1e+06, _Chiller.GetTargetTemp());
            Assert.Equal(-1000000, _Chiller.GetCoolingOnStatus());
        }
    }
}
