/*
 * Tests SmcChiller with the HECR model against the Modbus register table of the fixture's
 * StandInChiller. That table is shared by the class's tests, so the constructor clears it before
 * activating the device with SmcChillerTests.Config for HECR. Each test either fills registers and
 * checks the monitoring items, or calls a setter and checks the register written.
 */
using System;
using System.Text;
using Xunit;

namespace AuroraChiller.Tests
{
    public class SmcChillerHecrTests : IClassFixture<StandInLine>, IDisposable
    {
        private readonly StandInLine _Line;
        private readonly SmcChiller _Front = new SmcChiller("hecr");

        public SmcChillerHecrTests(StandInLine line)
        {
            _Line = line;
            Array.Clear(line.Chiller.Registers);
            Assert.Equal(0, _Front.Activate(SmcChillerTests.Config(line.DevicePort, eChillerType.HECR)));
        }

        public void Dispose()
        {
            _Front.Deactivate();
        }

        [Fact]
        public void MonitoringReadsTemperaturesStatusAlarmsAndSetTemperature()
        {
            var registers = _Line.Chiller.Registers;
            // HECR temperatures are in hundredths of a degree: 2012 reads as 20.12.
            registers[0x40] = 2012;
            registers[0x41] = 1987;
            registers[0x42] = 2000;
            registers[0x43] = 0x0002;
            registers[0x44] = 0x0808;
            registers[0x45] = 0x1001;
            registers[0x51] = 2050;

            Assert.Equal(0, _Front._SmcChiller.UpdateMonitoringItems());
            var items = (SmcChiller_HECRMonitoringItems)_Front._SmcChiller.GetMonitoringItems();

            Assert.Equal(20.12, items.InternalTemp);
            Assert.Equal(19.87, items.ExternalTemp);
            Assert.Equal(20.00, items.AverageTemp);
            Assert.Equal(0x0002, items.Status);
            Assert.Equal(0x0808, items.AlamSt1);
            Assert.Equal(0x1001, items.AlamSt2);
            Assert.Equal(20.50, items.TargetTemp);
            // Status 0x0002 reads as running, and 0x0001 further down as not running.
            Assert.True(_Front.GetChillerRunningFlag());

            registers[0x43] = 0x0001;
            _Front._SmcChiller.UpdateMonitoringItems();
            Assert.False(_Front.GetChillerRunningFlag());
        }

        [Fact]
        public void SetTemperatureWritesHundredthsToItsRegister()
        {
            Assert.Equal(0, _Front._SmcChiller.SetTargetTemp(25.5));

            // 25.5 times 100 is 2550, which is 0x09F6, written to register 0x0051.
            Assert.Equal(0x09F6, _Line.Chiller.Registers[0x0051]);
        }

        [Fact]
        public void RunAndStopWriteTheControlRegister()
        {
            _Front._SmcChiller.SetRunStart(true);
            Assert.Equal(1, _Line.Chiller.Registers[0x0050]);
            _Front._SmcChiller.SetRunStart(false);
            Assert.Equal(0, _Line.Chiller.Registers[0x0050]);
        }

        [Fact]
        public void NoReplyOrAnExceptionReplyToAWriteGivesTheErrorCode()
        {
            // An empty NextReply makes the StandInChiller send nothing, so the write gets no
            // answer.
            _Line.Chiller.NextReply = new byte[0];
            Assert.Equal(-1000000, _Front._SmcChiller.SetRunStart(true));
            // A Modbus exception reply: slave 01, function 0x86 (0x06 with its high bit set), code
            // 03, and LRC 0x76, the two's complement of 0x01+0x86+0x03 = 0x8A.
            _Line.Chiller.NextReply = Encoding.ASCII.GetBytes(":01860376\r\n");
            Assert.Equal(-1000000, _Front._SmcChiller.SetTargetTemp(25.5));
        }
    }
}
