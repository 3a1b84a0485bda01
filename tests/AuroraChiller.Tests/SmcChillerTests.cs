/*
 * Checks the SmcChiller activation path across the HRL, HECR and HRS types. It covers opening and
 * closing the port, the slave-address range, exchanging frames at address 10, simulation mode and
 * a port that does not exist. Config builds the SmcChillerConfig used here and by
 * SmcChillerHrsTests. The tests that open DevicePort deactivate the driver afterwards.
 */
using System.Collections.Generic;
using Aurora.Api;
using Aurora.Api.Devices;
using Xunit;

namespace AuroraChiller.Tests
{
    public class SmcChillerTests : IClassFixture<StandInLine>
    {
        private readonly StandInLine _Line;

        public SmcChillerTests(StandInLine line)
        {
            _Line = line;
        }

        /// <summary>
        /// The cast relies on a new SmcChillerConfig carrying a SerialConnConfig. slaveAddress
        /// defaults to 1, the address StandInChiller is left at between tests.
        /// </summary>
        internal static SmcChillerConfig Config(string port, eChillerType type, int slaveAddress = 1)
        {
            var config = new SmcChillerConfig { Type = type, SlaveAddress = slaveAddress };
            ((SerialConnConfig)config.ConnConfig).PortName = port;
            return config;
        }

        [Theory]
        [InlineData(eChillerType.HRL)]
        [InlineData(eChillerType.HECR)]
        [InlineData(eChillerType.HRS)]
        public void ActivatesEachTypeOnItsPortAndDeactivateClosesIt(eChillerType type)
        {
            var chiller = new SmcChiller("chiller");
            Assert.Equal(0, chiller.Activate(Config(_Line.DevicePort, type)));
            Assert.True(chiller.IsActivated);
            Assert.True(chiller.GetConnected());

            chiller.Deactivate();
            Assert.False(chiller.GetConnected());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(100)]
        public void RefusesSlaveAddressOutside1To99(int slaveAddress)
        {
            var chiller = new SmcChiller("chiller");
            // Both 0 and 100 lie outside 1 to 99, and Activate refuses them with this code and
            // leaves the driver inactive. Deactivate is then called on a driver that never
            // activated.
            Assert.Equal(-1000000, chiller.Activate(Config(_Line.DevicePort, eChillerType.HRS, slaveAddress)));
            Assert.False(chiller.IsActivated);
            chiller.Deactivate();
        }

        [Theory]
        [InlineData(eChillerType.HRL)]
        [InlineData(eChillerType.HECR)]
        [InlineData(eChillerType.HRS)]
        public void SlaveAddressGoesOutAsOneHexByte(eChillerType type)
        {
            var chiller = new SmcChiller("chiller");
            Assert.Equal(0, chiller.Activate(Config(_Line.DevicePort, type, 10)));
            var frames = new List<string>();
            // The fixture chiller is moved to address 10 to match the config. A successful update
            // with logged frames shows the driver exchanged frames with it at that address.
            _Line.Chiller.Address = 10;
            _Line.Chiller.Log = frames.Add;
            try
            {
                Assert.Equal(0, chiller._SmcChiller.UpdateMonitoringItems());
                Assert.NotEmpty(frames);
            }
            finally
            {
                // This runs in finally because the fixture is shared with the class's other tests,
                // which rely on address 1 and no Log hook.
                _Line.Chiller.Address = 1;
                _Line.Chiller.Log = null;
                chiller.Deactivate();
            }
        }

        [Fact]
        public void SimulationOpensNoPort()
        {
            // With IsSimul set, Activate succeeds even on a path that does not exist, and
            // GetConnected stays false.
            var chiller = new SmcChiller("chiller") { IsSimul = true };
            Assert.Equal(0, chiller.Activate(Config("/nonexistent/port", eChillerType.HRL)));
            Assert.True(chiller.IsActivated);
            Assert.False(chiller.GetConnected());
        }

        [Fact]
        public void PortThatDoesNotExistGivesTheOpenError()
        {
            var chiller = new SmcChiller("chiller");
            // Without simulation, the same missing path makes Activate fail with
            // SerialPortOpenFail.
            Assert.Equal(Error.SerialPortOpenFail, chiller.Activate(Config("/nonexistent/port", eChillerType.HECR)));
            Assert.False(chiller.IsActivated);
        }
    }
}
