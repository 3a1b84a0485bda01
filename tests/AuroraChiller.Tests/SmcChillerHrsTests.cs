/*
 * Runs the HRS form of SmcChiller against StandInChiller over the shared pty fixture. Each test
 * writes or reads the fixture's register array and calls the inner _SmcChiller directly. xUnit
 * builds a new instance for every test, so the constructor and Dispose wrap each test in its own
 * activated driver on DevicePort.
 */
using System;
using System.Text;
using Aurora.Api;
using Xunit;

namespace AuroraChiller.Tests
{
    public class SmcChillerHrsTests : IClassFixture<StandInLine>, IDisposable
    {
        private readonly StandInLine _Line;
        private readonly SmcChiller _Front = new SmcChiller("hrs");

        public SmcChillerHrsTests(StandInLine line)
        {
            _Line = line;
            // The fixture, and with it this register array, is shared by all tests in the class,
            // so values a previous test wrote must be zeroed here or they would leak into the next
            // one.
            Array.Clear(line.Chiller.Registers);
            Assert.Equal(0, _Front.Activate(SmcChillerTests.Config(line.DevicePort, eChillerType.HRS)));
        }

        public void Dispose()
        {
            _Front.Deactivate();
        }

        [Fact]
        public void MonitoringReadsTheRegisterBlock()
        {
            var registers = _Line.Chiller.Registers;
            // Temperatures are held in tenths of a degree: 235 here reads back as 23.5, and 200 at
            // 0x0B reads back as 20.0.
            registers[0x00] = 235;
            registers[0x04] = 0x0203;
            registers[0x05] = 0x0011;
            registers[0x06] = 0x0022;
            registers[0x07] = 0x0004;
            registers[0x09] = 0x0100;
            registers[0x0B] = 200;

            Assert.Equal(0, _Front._SmcChiller.UpdateMonitoringItems());
            var items = (SmcChiller_HRSMonitoringItems)_Front._SmcChiller.GetMonitoringItems();

            Assert.Equal(23.5, items.CurrentTemp);
            Assert.Equal(0x0203, items.Status1);
            Assert.Equal(0x0011, items.AlamSt1);
            Assert.Equal(0x0022, items.AlamSt2);
            Assert.Equal(0x0004, items.AlamSt3);
            Assert.Equal(0x0100, items.Status2);
            Assert.Equal(20.0, items.TargetTemp);
        }

        [Fact]
        public void ReplyWithAnotherByteCountLeavesTheItems()
        {
            _Line.Chiller.Registers[0x00] = 235;
            // The reply declares 0x16 = 22 data bytes, consistent with its 44 hex characters, but
            // that is not the count this test expects the driver to accept for its block, so the
            // read is expected to fail.
            _Line.Chiller.NextReply = Encoding.ASCII.GetBytes(":010316" + new string('1', 44) + "00\r\n");

            Assert.Equal(Error.SMCChillerRegisterReadError, _Front._SmcChiller.UpdateMonitoringItems());

            // CurrentTemp is still 0 even though register 0x00 holds 235, which shows a failed
            // read leaves the previous items untouched.
            Assert.Equal(0, ((SmcChiller_HRSMonitoringItems)_Front._SmcChiller.GetMonitoringItems()).CurrentTemp);
        }

        [Fact]
        public void SetTemperatureWritesTenthsToItsRegister()
        {
            Assert.Equal(0, _Front._SmcChiller.SetTargetTemp(12.3));

            // 12.3 is scaled to tenths before the write: 12.3 × 10 = 123 = 0x007B.
            Assert.Equal(0x007B, _Line.Chiller.Registers[0x000B]);
        }

        [Fact]
        public void RunAndStopWriteTheControlRegister()
        {
            _Front._SmcChiller.SetRunStart(true);
            Assert.Equal(1, _Line.Chiller.Registers[0x000C]);
            _Front._SmcChiller.SetRunStart(false);
            Assert.Equal(0, _Line.Chiller.Registers[0x000C]);
        }

        [Fact]
        public void NoReplyOrAnExceptionReplyToAWriteGivesTheErrorCode()
        {
            // An empty reply covers the case where nothing answers; writes report failure with the
            // same read error code as monitoring does.
            _Line.Chiller.NextReply = new byte[0];
            Assert.Equal(Error.SMCChillerRegisterReadError, _Front._SmcChiller.SetRunStart(true));
            _Line.Chiller.NextReply = Encoding.ASCII.GetBytes(":01860376\r\n");
            Assert.Equal(Error.SMCChillerRegisterReadError, _Front._SmcChiller.SetTargetTemp(12.3));
        }
    }
}
