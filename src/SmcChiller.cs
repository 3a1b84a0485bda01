/*
 * Fronts an SMC chiller for the device framework by choosing one model-specific implementation and
 * forwarding calls to it. On activation, the config's Type picks the HRL, HECR or HRS class, built
 * with this device's ID. Outside simulation, that object opens the serial port from the same
 * config, and Init then checks the slave address, closing the port again if the address is out of
 * range. Connection checks, running-state queries and deactivation are passed to the chosen
 * object, so activation must create it before any of them is called.
 */
using System;

using Aurora.Api;
using Aurora.Api.Devices;
using Aurora.Api.Utils;

using System.IO.Ports;
using System.CodeDom;

namespace AuroraChiller
{
    public class SmcChiller : SerialPortDevice
    {

        #region Constants
        public const byte BYTE_STX = 0x02;
        public const byte BYTE_ETX = 0x03;
        public const byte BYTE_ACK = 0x06;
        public const byte BYTE_NAK = 0x15;
        public const byte BYTE_0 = 0x30;
        public const byte BYTE_1 = 0x31;
        public const byte BYTE_5 = 0x35;
        public const byte BYTE_CR = 0x0D;
        public const byte BYTE_LF = 0x0A;
        //Request command
        public const string CMD_PV1 = "PV1";
        public const string CMD_SV1 = "SV1";
        public const string CMD_LOC = "LOC";
        public const string CMD_STR = "STR";
        
        //Command
        public const byte BYTE_REQ_READ = 0x52;	//'R'
        public const byte BYTE_REQ_WRITE = 0x57; //'W'

        //Length
        public const byte LENGTH_READ_REQUEST_MSG = 8;
        public const byte LENGTH_WRITE_REQUEST_MSG = 13;
        public const byte LENGTH_SAVE_REQUEST_MSG = 8;
        public const byte LENGTH_RESPONSE_MSG = 14;
        public const byte LENGTH_SLAVE_ADDRESS = 2; //Char
        public const byte LENGTH_WRITE_ADDRESS = 4;
        public const byte LENGTH_CMD = 3; //Char
        public const byte LENGTH_DATA_INTEGER = 4; //Char
        public const byte LENGTH_DATA_DECIMAL_FRACTION = 1; //Char
        public const byte LENGTH_DATA = LENGTH_DATA_INTEGER;
        public const byte LENGTH_READ_REGISTER_MSG = 17;
        public const byte LENGTH_RESPONSE_REGISTER_MSG = 255;
        #endregion


        #region Variable
        private bool bIsSimpleCommMode = false;
        private double SimulTargetTemp;
        /// <summary>
        /// Kept from the constructor so the model-specific object created in DoActivate is built
        /// with this device's ID.
        /// </summary>
        private string _DeviceID;
        #endregion



        #region Property
        public SmcChillerConfig _Config { get; set; }
        public int DeviceNo;
        /// <summary>
        /// Set only by DoActivate; every pass-through member below dereferences it.
        /// </summary>
        public ISmcChiller _SmcChiller { get; set; }
        #endregion


        public SmcChiller(string deviceId)
            : base(deviceId)
        {
            _DeviceID = deviceId;

            
        }

        protected override int DoActivate(IDeviceConfig config)
        {
            _Config = config as SmcChillerConfig;
            switch(_Config.Type)
            {
                case eChillerType.HRL:
                    _SmcChiller = new SmcChiller_HRL(_DeviceID);
                 break;
                case eChillerType.HECR:
                    _SmcChiller = new SmcChiller_HECR(_DeviceID);
                    break;
                case eChillerType.HRS:
                    _SmcChiller = new SmcChiller_HRS(_DeviceID);
                    break;
            }
            // In simulation no port is opened and Init is skipped, so the slave address is not
            // checked on this path.
            if (base.IsSimul)
                return 0;
            // The inner object receives the whole config and opens its port from ConnConfig; an
            // open failure is returned before the address check runs.
            int result = _SmcChiller.Open(_Config);
            if (result != Err.NONE)
                return result;
            return Init();
        }

        /// <summary>
        /// The address check runs only after the port is open. A failure closes the port again
        /// and returns an error.
        /// </summary>
        private int Init()
        {
            if (!IsValidSlaveAddress(_Config.SlaveAddress))
            {
                _SmcChiller.PortClose();
                return -1000000;
            }
            if (base.IsSimul)
            {
                SimulTargetTemp = 10;
                return 0;
            }
            return Err.NONE;
        }
        /// <summary>
        /// Besides returning false, this logs an error whenever the inner object reports the port
        /// closed, so each poll against a closed port adds a log line.
        /// </summary>
        public bool GetConnected()
        {
            if (!_SmcChiller.GetConnected())
            {
                Log.E("SMC Chiller Serial Port is NOT Open!", "GetConnected");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The answer comes from the inner object; for HECR it is a bit of the status it last read,
        /// not a fresh query to the device.
        /// </summary>
        public bool GetChillerRunningFlag()
        {
            return _SmcChiller.GetChillerRunningFlag();
        }

        private bool IsValidSlaveAddress(int slaveAddress)
        {
            // Inclusive range: 1 and 99 pass, 0 and 100 fail.
            return slaveAddress >= 1 && slaveAddress <= 99;
        }

        protected override int DoDeactivate()
        {
            // Nothing was opened in simulation, so there is nothing to close.
            if (base.IsSimul)
                return 0;
            return _SmcChiller.PortClose();
        }
    }
}
