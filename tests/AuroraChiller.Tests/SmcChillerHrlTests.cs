/*
 * Tests SmcChiller with the two-channel HRL model against the fixture's StandInChiller. Modbus
 * registers carry monitoring, target temperatures and the control register, and the SMC simple
 * protocol carries the key-lock setting. The constructor clears the shared registers, activates
 * the device and keeps its inner device as SmcChiller_HRL in _Hrl for the HRL-only calls. The last
 * test uses no line at all: a simulated device activated with a plain SmcChillerConfig.
 */
using System;
using System.Text;
using Xunit;

namespace AuroraChiller.Tests
{
    public class SmcChillerHrlTests : IClassFixture<StandInLine>, IDisposable
    {
        private readonly StandInLine _Line;
        private readonly SmcChiller _Front = new SmcChiller("hrl");
        private readonly SmcChiller_HRL _Hrl;

        public SmcChillerHrlTests(StandInLine line)
        {
            _Line = line;
            Array.Clear(line.Chiller.Registers);
            Assert.Equal(0, _Front.Activate(SmcChillerTests.Config(line.DevicePort, eChillerType.HRL)));
            _Hrl = (SmcChiller_HRL)_Front._SmcChiller;
        }

        public void Dispose()
        {
            _Front.Deactivate();
        }

        [Fact]
        public void MonitoringReadsBothChannelsStatusAndAlarms()
        {
            var registers = _Line.Chiller.Registers;
            // HRL temperatures are in tenths: 0x30 and 0x31 hold the current temperatures of CH1
            // and CH2 (215 reads as 21.5), and 0x40 and 0x41 hold the targets.
            registers[0x30] = 215;
            registers[0x31] = 183;
            registers[0x3C] = 0x0013;
            registers[0x3D] = 0x0201;
            registers[0x3E] = 0x0400;
            registers[0x3F] = 0x8001;
            registers[0x40] = 200;
            registers[0x41] = 180;

            Assert.Equal(0, _Front._SmcChiller.UpdateMonitoringItems());
            var items = (SmcChiller_HRLMonitoringItems)_Front._SmcChiller.GetMonitoringItems();

            Assert.Equal(21.5, items.CurrentTempCH1);
            Assert.Equal(18.3, items.CurrentTempCH2);
            Assert.Equal(20.0, items.TargetTempCH1);
            Assert.Equal(18.0, items.TargetTempCH2);
            Assert.Equal(0x0013, items.Status);
            Assert.Equal(0x0201, items.AlamSt1);
            Assert.Equal(0x0400, items.AlamSt2);
            Assert.Equal(0x8001, items.AlamSt3);
            // CH1 is 1.5 from its target of 20.0 and CH2 0.3 from 18.0, both within the warning
            // range of 5, so the status is OK.
            Assert.Equal(eTemperatureStatus.OK, items.TempStatus);
            Assert.True(_Front.GetChillerRunningFlag());
        }

        /// <summary>
        /// Against a target of 20.0: 25.0 is exactly 5 off and still OK, so the warning bound is
        /// inclusive; 14.0 and 26.0 are 6 off and give the warnings; 9.9 and 30.1 are 10.1 off,
        /// past the error range of 10.
        /// </summary>
        [Theory]
        [InlineData(250, eTemperatureStatus.OK)]
        [InlineData(140, eTemperatureStatus.WARNING_LOW)]
        [InlineData(260, eTemperatureStatus.WARNING_HIGH)]
        [InlineData(99, eTemperatureStatus.ERROR_LOW)]
        [InlineData(301, eTemperatureStatus.ERROR_HIGH)]
        public void TemperatureStatusIsRatedAgainstWarningAndErrorRange(ushort current, eTemperatureStatus expected)
        {
            // Target 20.0, warning range 5, error range 10 (the config's defaults).
            _Line.Chiller.Registers[0x40] = 200;
            // Both channels get the same target and current values, so the status is the same
            // whichever channel is rated.
            _Line.Chiller.Registers[0x30] = current;
            _Line.Chiller.Registers[0x41] = 200;
            _Line.Chiller.Registers[0x31] = current;

            _Hrl.UpdateMonitoringItems();

            Assert.Equal(expected, ((SmcChiller_HRLMonitoringItems)_Hrl.GetMonitoringItems()).TempStatus);
            // GetTemperatureStatus(2) returns the same rating as the enum's int value.
            Assert.Equal((int)expected, _Hrl.GetTemperatureStatus(2));
        }

        [Fact]
        public void ReplyWithAnotherByteCountLeavesTheItems()
        {
            _Line.Chiller.Registers[0x30] = 215;
            // A reply whose byte count is 0x14 (20 bytes, with 40 hex digits) isn't the count the
            // update expects, so the update returns -1,000,000 and CurrentTempCH1 stays 0 instead
            // of becoming 21.5.
            _Line.Chiller.NextReply = Encoding.ASCII.GetBytes(":010414" + new string('1', 40) + "00\r\n");

            Assert.Equal(-1000000, _Hrl.UpdateMonitoringItems());

            Assert.Equal(0, ((SmcChiller_HRLMonitoringItems)_Hrl.GetMonitoringItems()).CurrentTempCH1);
        }

        [Fact]
        public void SetTemperatureGoesToTheChannelsRegister()
        {
            Assert.Equal(0, _Front._SmcChiller.SetTargetTemp("CH1", 25.3));
            Assert.Equal(0, _Front._SmcChiller.SetTargetTemp("CH2", 12.5));

            // The set temperatures are written in tenths: CH1 25.3 as 253 at 0x40, CH2 12.5 as 125
            // at 0x41.
            Assert.Equal(253, _Line.Chiller.Registers[0x40]);
            Assert.Equal(125, _Line.Chiller.Registers[0x41]);
        }

        [Fact]
        public void RunStopAndSelfTestWriteTheControlRegister()
        {
            _Front._SmcChiller.SetRunStart(true);
            Assert.Equal(1, _Line.Chiller.Registers[0x42]);
            // Control register 0x42 gets 1 for run, 2 for the self test and 0 for stop.
            _Hrl.RequestTest();
            Assert.Equal(2, _Line.Chiller.Registers[0x42]);
            _Front._SmcChiller.SetRunStart(false);
            Assert.Equal(0, _Line.Chiller.Registers[0x42]);
        }

        [Fact]
        public void NoReplyOrAnExceptionReplyToAWriteGivesTheErrorCode()
        {
            // NextReply is used for one answer only, so it is set again before each call.
            _Line.Chiller.NextReply = new byte[0];
            Assert.Equal(-1000000, _Front._SmcChiller.SetRunStart(true));
            _Line.Chiller.NextReply = new byte[0];
            Assert.Equal(-1000000, _Hrl.RequestTest());
            _Line.Chiller.NextReply = Encoding.ASCII.GetBytes(":01860376\r\n");
            Assert.Equal(-1000000, _Front._SmcChiller.SetTargetTemp("CH1", 25.3));
        }

        [Fact]
        public void RequestStatusReadsTheBitOfTheControlRegister()
        {
            _Line.Chiller.Registers[0x42] = 0x0002;
            // The register is left at 0x0002 after the check, so reading the request status writes
            // nothing.
            Assert.True(_Hrl.GetAllRequestStatus("0001"));
            Assert.Equal(0x0002, _Line.Chiller.Registers[0x42]);

            _Line.Chiller.Registers[0x42] = 0x0001;
            Assert.False(_Hrl.GetAllRequestStatus("0001"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void KeyLockReadWithAndWithoutBcc(bool bccEnable)
        {
            // BccEnable only takes effect at activation, so the device is activated again. The
            // StandInChiller waits one read timeout for a byte after ETX and adds a BCC to its
            // answer only when one came.
            _Front.Deactivate();
            var config = SmcChillerTests.Config(_Line.DevicePort, eChillerType.HRL);
            config.BccEnable = bccEnable;
            Assert.Equal(0, _Front.Activate(config));
            // The value 2 goes out as five digits of tenths, "00020", and is read back as setting
            // 2.
            _Line.Chiller.SimpleValues["LOC"] = 2;

            Assert.Equal(0, ((SmcChiller_HRL)_Front._SmcChiller).ReadKeyLockSetting(out int setting));
            Assert.Equal(2, setting);
        }

        [Fact]
        public void NoReplyGivesTheErrorCode()
        {
            _Line.Chiller.NextReply = new byte[0];

            Assert.Equal(-1000000, _Hrl.ReadKeyLockSetting(out _));
        }

        [Fact]
        public void SimulationKeepsTheCurrentTemperatureNearTheSetOne()
        {
            // IsSimul is set before Activate, so no port is opened and the config needs no port
            // name.
            var hrl = new SmcChiller_HRL("simul") { IsSimul = true };
            Assert.Equal(0, hrl.Activate(new SmcChillerConfig()));

            hrl.SetTargetTemp("CH1", 15);

            Assert.Equal(0, hrl.GetCurrentTemp(1, out double temperature));
            Assert.InRange(temperature, 10, 20);
        }
    }
}
