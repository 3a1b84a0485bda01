/*
 * Talks to a chiller over a serial port using Modbus ASCII frames. Each frame is ':', then hex
 * text for the slave address, function code, register and data, then a two-character LRC, then CR
 * LF. UpdateMonitoringItems reads a block of registers through ReadRegister and parses it into
 * MonitoringItems, and GetMonitoringItems returns a clone of it under the same LockThis. Run/stop
 * and target-temperature writes go through WriteRegister with function 06. In simulation mode
 * activation opens no port, and most calls return success without I/O. DoActivate or Open must set
 * _Config first, because every frame reads _Config.SlaveAddress.
 */
using Aurora.Api;
using Aurora.Api.Devices;
using System.IO.Ports;
using System;
using System.Text;

namespace AuroraChiller
{
    public class SmcChiller_HRS : SerialPortDevice, ISmcChiller
    {
        #region Constants

        // constants
        public const byte BYTE_STX = 0x02;
        public const byte BYTE_ETX = 0x03;
        public const byte BYTE_ACK = 0x06;
        public const byte BYTE_NAK = 0x15;

        public const byte BYTE_0 = 0x30;
        public const byte BYTE_1 = 0x31;
        public const byte BYTE_5 = 0x35;
        public const byte BYTE_CR = 0x0D;
        public const byte BYTE_LF = 0x0A;
        public const string CMD_PV1 = "PV1";
        public const string CMD_SV1 = "SV1";
        public const string CMD_LOC = "LOC";
        public const string CMD_STR = "STR";


        public const byte BYTE_REQ_READ = 0x52;
        public const byte BYTE_REQ_WRITE = 0x57;
        public const byte LENGTH_READ_REQUEST_MSG = 8;
        public const byte LENGTH_WRITE_REQUEST_MSG = 13;
        public const byte LENGTH_SAVE_REQUEST_MSG = 8;
        public const byte LENGTH_RESPONSE_MSG = 14;
        public const byte LENGTH_SLAVE_ADDRESS = 2;
        public const byte LENGTH_WRITE_ADDRESS = 4;
        public const byte LENGTH_CMD = 3;
        public const byte LENGTH_DATA_INTEGER = 4;
        public const byte LENGTH_DATA_DECIMAL_FRACTION = 1;
        public const byte LENGTH_DATA = 4;


        /// <summary>
        /// Size of every outgoing frame, for reads and writes alike: ':' + 12 hex chars + 2 LRC
        /// chars + CR LF.
        /// </summary>
        public const byte LENGTH_READ_REGISTER_MSG = 17;
        /// <summary>
        /// Size of the receive buffer handed to ReadMessage, so a reply may be shorter than this.
        /// </summary>
        public const byte LENGTH_RESPONSE_REGISTER_MSG = 255;

        #endregion


        /// <summary>
        /// Set by DoActivate or Open(SmcChillerConfig); its SlaveAddress is formatted into every
        /// request frame.
        /// </summary>
        public SmcChillerConfig _Config { get; set; }

        /// <summary>
        /// Filled only by ParsingRegisterData and ParsingTargetTempData, and read by
        /// GetChillerRunningFlag and GetTargetTemp, so it holds values from the last successful
        /// parse.
        /// </summary>
        SmcChiller_HRSMonitoringItems MonitoringItems;

        bool bIsSimpleCommMode;

        /// <summary>
        /// Holds the target temperature in simulation mode; SetTargetTemp writes it and
        /// GetTargetTemp returns it.
        /// </summary>
        double SimulTargetTemp;

        public SmcChiller_HRS(string deviceId) : base(deviceId)
        {
            MonitoringItems = new SmcChiller_HRSMonitoringItems();
        }

        /// <summary>
        /// In simulation this returns before Open and Init, so the slave address is not checked
        /// then. Otherwise the port is opened first and the address is validated afterwards.
        /// </summary>
        protected override int DoActivate(IDeviceConfig config)
        {
            _Config = config as SmcChillerConfig;


            if (IsSimul) return Aurora.Api.Error.Success;

            int rtn = Open(_Config.ConnConfig as SerialConnConfig);
            if (rtn != Aurora.Api.Error.Success)
                return rtn;

            return Init();
        }

        int Init()
        {
            if (!IsValidSlaveAddress(_Config.SlaveAddress))
                return Aurora.Api.Error.SMCChillerSlaveAddressError;

            if (IsSimul)
                SimulTargetTemp = 10;

            return Aurora.Api.Error.Success;
        }

        /// <summary>
        /// Unlike DoActivate, this does not run Init, so the slave address is not validated on this
        /// path.
        /// </summary>
        public int Open(SmcChillerConfig config)
        {
            int retVal = Open(config.ConnConfig as SerialConnConfig);
            _Config = config;
            return retVal;
        }

        public int PortClose()
        {
            return Close();
        }

        public bool GetConnected()
        {
            if (!IsPortOpen())
            {
                Log.E("SMC Chiller Serial Port is NOT Open!", "GetConnected");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tests bit 0x02 of Status1, the fifth register of the last parsed block, so the result is
        /// only as fresh as the last UpdateMonitoringItems.
        /// </summary>
        public bool GetChillerRunningFlag()
        {
            byte bitValue = 0x02;
            return (((MonitoringItems.Status1 & bitValue) > 0));
        }


        bool IsValidSlaveAddress(int slaveAddress)
        {
            // Modbus slave addresses used here are 1..99 so they always format as two hex digits,
            // which HexStringToByteArray reads back as the address byte.
            return 1 <= slaveAddress && slaveAddress <= 99;
        }

        protected override int DoDeactivate()
        {
            if (IsSimul) return Aurora.Api.Error.Success;

            return Close();
        }


        /// <summary>
        /// Reports 0 with success; neither the channel nor the device is consulted.
        /// </summary>
        public int GetCurrentTemp(int Channel, out double temperature)
        {
            temperature = 0;
            return Aurora.Api.Error.Success;
        }

        public int GetTargetTemp(int channel, out double temperature)
        {
            temperature = 0;
            return Aurora.Api.Error.Success;
        }

        /// <summary>
        /// Returns the value cached by the last parse rather than querying the device.
        /// </summary>
        public int GetTargetTemp(out double temperature)
        {

            if (IsSimul)
            {
                temperature = SimulTargetTemp;
                return Aurora.Api.Error.Success;
            }
            temperature = MonitoringItems.TargetTemp;

            return Aurora.Api.Error.Success;
        }


        /// <summary>
        /// XOR of all bytes; empty input gives 0 and a single byte gives itself. Example: {0x02,
        /// 0x31, 0x03} gives 0x02^0x31 = 0x33, then 0x33^0x03 = 0x30.
        /// </summary>
        private static byte CalculateBcc(byte[] msg)
        {
            if (msg.Length == 0)
                return 0;

            if (msg.Length == 1)
                return msg[0];

            byte result = (byte)(msg[0] ^ msg[1]);
            for (int i = 2; i < msg.Length; i++)
            {
                result ^= msg[i];
            }

            return result;
        }


        private static string ConvertSlaveAddressIntToString(int address)
        {
            // Uppercase two-digit hex, so address 10 gives "0A" and 99 gives "63".
            return string.Format("{0:X2}", address);



        }

        public int UpdateMonitoringItems()
        {
            // ReadRegister takes LockThis again; C# locks are re-entrant on the same thread, so
            // the nested lock does not block.
            lock (LockThis)
            {
                if (IsSimul)
                    return Aurora.Api.Error.Success;

                return ReadRegister();
            }
        }

        public IMonitoringItems GetMonitoringItems()
        {
            lock (LockThis)
            {
                return (MonitoringItems.Clone() as IMonitoringItems);
            }
        }

        private byte[] CreateReadRegisterMsg()
        {
            // Function 03 reading 0x0011 (17) registers starting at 0000. The frame is ':' + 12
            // ASCII chars + 2 LRC chars + CR LF = 17 bytes, which is why the LRC goes at index 13.
            string asciiMsg = ConvertSlaveAddressIntToString(_Config.SlaveAddress) + "030000" + "0011";
            byte[] msgToSend = new byte[LENGTH_READ_REGISTER_MSG];

            // byteMsg is the binary form of the hex text, six bytes here, and only it feeds the
            // LRC. The ASCII text itself goes into the frame.
            byte[] byteMsg = HexStringToByteArray(asciiMsg);
            byte[] bytes = System.Text.Encoding.Default.GetBytes(asciiMsg);
            // Example for slave 1: bytes 01 03 00 00 00 11 sum to 0x15, so the LRC is 0xEB and the
            // frame is ":010300000011EB" CR LF.
            byte[] lrc = CalculateLRC(byteMsg);

            msgToSend[0] = (byte)':';
            Array.Copy(bytes, 0, msgToSend, 1, bytes.Length);
            Array.Copy(lrc, 0, msgToSend, 13, lrc.Length);
            msgToSend[15] = BYTE_CR;
            msgToSend[16] = BYTE_LF;

            return msgToSend;
        }

        private byte[] CreateReadTargetTempMsg()
        {
            // Function 03 for one register at 0x0051; the frame layout matches
            // CreateReadRegisterMsg.
            string asciiMsg = ConvertSlaveAddressIntToString(_Config.SlaveAddress) + "030051" + "0001";
            byte[] msgToSend = new byte[LENGTH_READ_REGISTER_MSG];

            byte[] byteMsg = HexStringToByteArray(asciiMsg);
            byte[] bytes = System.Text.Encoding.Default.GetBytes(asciiMsg);
            byte[] lrc = CalculateLRC(byteMsg);

            msgToSend[0] = (byte)':';
            Array.Copy(bytes, 0, msgToSend, 1, bytes.Length);
            Array.Copy(lrc, 0, msgToSend, 13, lrc.Length);
            msgToSend[15] = BYTE_CR;
            msgToSend[16] = BYTE_LF;

            return msgToSend;
        }





        private bool ParsingRegisterData(byte[] responseMsg)
        {

            // Index 0 is ':' and 1-2 are the slave address. Indices 3-4 must be function "03" and
            // 5-6 the byte count 0x22 (17 registers). A different count means a different frame,
            // so no field is parsed from it.
            if (responseMsg[3] != '0' || responseMsg[4] != '3')
                return false;
            if (responseMsg[5] != '2' || responseMsg[6] != '2')
                return false;

            string returedMsg;
            // From index 7 on, each register is four hex characters. The fields below take the
            // first twelve registers in order, ending at index 54.
            returedMsg = System.Text.Encoding.Default.GetString(responseMsg);



            // Integer Parse throws FormatException on non-hex text, and nothing here catches it,
            // so a garbled frame surfaces as an exception from UpdateMonitoringItems. The value is
            // in tenths: "00FA" = 250 gives 25.0.
            int tempValue = Int32.Parse(returedMsg.Substring(7, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.CurrentTemp = tempValue / 10.0;

            string tempValue2 = returedMsg.Substring(11, 4);

            int tempValue3 = Int32.Parse(returedMsg.Substring(15, 4), System.Globalization.NumberStyles.HexNumber);

            int tempValue4 = Int32.Parse(returedMsg.Substring(19, 4), System.Globalization.NumberStyles.HexNumber);

            // The fifth register, whose bit 0x02 GetChillerRunningFlag reads as the running flag.
            int statusValue = Int32.Parse(returedMsg.Substring(23, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.Status1 = statusValue;

            int alarmValue = Int32.Parse(returedMsg.Substring(27, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.AlamSt1 = alarmValue;

            int alarmValue2 = Int32.Parse(returedMsg.Substring(31, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.AlamSt2 = alarmValue2;

            int alarmValue3 = Int32.Parse(returedMsg.Substring(35, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.AlamSt3 = alarmValue3;

            int sensorError = Int32.Parse(returedMsg.Substring(39, 4), System.Globalization.NumberStyles.HexNumber);

            int statsValue2 = Int32.Parse(returedMsg.Substring(43, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.Status2 = statsValue2;

            int outputHighValue = Int32.Parse(returedMsg.Substring(47, 4), System.Globalization.NumberStyles.HexNumber);

            // The twelfth register, at index 51, is the set value in tenths, like CurrentTemp.
            int settingValue = Int32.Parse(returedMsg.Substring(51, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.TargetTemp = settingValue / 10.0;



            return true;

        }

        /// <summary>
        /// Accepts only a function 03 reply with byte count "02", meaning one register, whose four
        /// hex chars start at index 7.
        /// </summary>
        private bool ParsingTargetTempData(byte[] responseMsg)
        {

            if (responseMsg[3] != '0' || responseMsg[4] != '3')
                return false;
            if (responseMsg[5] != '0' || responseMsg[6] != '2')
                return false;

            string returedMsg;
            returedMsg = System.Text.Encoding.Default.GetString(responseMsg);


            int settingValue = Int32.Parse(returedMsg.Substring(7, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.TargetTemp = settingValue / 10.0;


            return true;

        }




        /// <summary>
        /// The port is checked before the lock, and a closed port is reported as
        /// SerialPortWriteFail. Inside the lock, write and read form one exchange, so another
        /// locked caller cannot interleave its frames.
        /// </summary>
        private int ReadRegister()
        {
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "ReadRegister");
                return Aurora.Api.Error.SerialPortWriteFail;
            }

            lock (LockThis)
            {
                byte[] msgToSend = CreateReadRegisterMsg();

                if (Write(msgToSend))
                {
                    byte[] responseMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    // The ':' start byte and LF end byte are passed as the delimiters, matching
                    // the request frame format.
                    if (ReadMessage(responseMsg, (byte)':', BYTE_LF) <= 0)
                    {
                        Log.E("ReadError", "ReadRegister");
                        return Aurora.Api.Error.SMCChillerRegisterReadError;
                    }

                    if (ParsingRegisterData(responseMsg) != true)
                        return Aurora.Api.Error.SMCChillerRegisterReadError;
                }
                else
                {
                    return Aurora.Api.Error.SerialPortWriteFail;
                }
            }

            return Aurora.Api.Error.Success;
        }

        /// <summary>
        /// Same exchange as ReadRegister, but only the target-temperature register is refreshed,
        /// via ParsingTargetTempData.
        /// </summary>
        private int ReadTargetTemp()
        {
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "ReadTargetTemp");
                return Aurora.Api.Error.SerialPortWriteFail;
            }

            lock (LockThis)
            {
                byte[] msgToSend = CreateReadTargetTempMsg();

                if (Write(msgToSend))
                {
                    byte[] responseMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    if (ReadMessage(responseMsg, (byte)':', BYTE_LF) <= 0)
                    {
                        Log.E("ReadError", "ReadTargetTemp");
                        return Aurora.Api.Error.SMCChillerRegisterReadError;
                    }

                    if (ParsingTargetTempData(responseMsg) != true)
                        return Aurora.Api.Error.SMCChillerRegisterReadError;
                }
            }

            return Aurora.Api.Error.Success;
        }

        public int SetRunStart(bool bStart)
        {
            if (IsSimul)
                return Aurora.Api.Error.Success;

            if (bStart)
            {
                // Register 0x000C takes 1 to run and 0 to stop. The result of the write is passed
                // back to the caller.
                return SetControlMode(1);
            }
            else
            {
                return SetControlMode(0);
            }
        }

        /// <summary>
        /// Writes Value to register 0x000C with function 06; Value is formatted as four hex digits,
        /// so 1 becomes "0001".
        /// </summary>
        public int SetControlMode(int Value)
        {
            if (IsSimul)
                return Aurora.Api.Error.Success;

            string reg = "";

            string func = "06";
            string value = Value.ToString("X4");
            reg = "000C";

            return WriteRegister(func, value, reg);
        }

        /// <summary>
        /// This overload ignores both arguments and returns success.
        /// </summary>
        public int SetTargetTemp(string channel, double value)
        {
            return Aurora.Api.Error.Success;
        }
        public int SetTargetTemp(double value)
        {
            if (IsSimul)
            {
                SimulTargetTemp = value;
                return Aurora.Api.Error.Success;
            }

            string reg = "";

            // The value is sent in tenths and the cast truncates: 25.37 becomes 253, sent as
            // "00FD".
            int setTemp = (int)(value * 10);
            string func = "06";
            string data = setTemp.ToString("X4");
            reg = "000B";

            return WriteRegister(func, data, reg);
        }

        private int WriteRegister(string Func, string value, string Reg)
        {
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "WriteRegister");
                return Aurora.Api.Error.SerialPortWriteFail;
            }

            lock (LockThis)
            {
                byte[] msgToSend = CreateWriteRegisterMsg(Func, value, Reg);

                if (Write(msgToSend))
                {
                    byte[] responseMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    // The echoed reply is checked for arrival and for the request's function code,
                    // which an exception reply carries with 0x80 added.
                    if (ReadMessage(responseMsg, (byte)':', BYTE_LF) <= 0)
                    {
                        Log.E("ReadError", "WriteRegister");
                        return Aurora.Api.Error.SMCChillerRegisterReadError;
                    }
                    // Indices 3 and 4 hold the function code characters in both frames.
                    if (responseMsg[3] != msgToSend[3] || responseMsg[4] != msgToSend[4])
                        return Aurora.Api.Error.SMCChillerRegisterReadError;
                }
                else
                {
                    return Aurora.Api.Error.SerialPortWriteFail;
                }
            }

            return Aurora.Api.Error.Success;
        }

        /// <summary>
        /// Address (2) + Func (2) + Reg (4) + value (4) must total 12 characters, filling indices 1
        /// to 12 so the LRC fits at 13 and 14. Example: slave 1 setting 25.0 gives "0106000B00FA";
        /// its bytes sum to 0x10C, so the LRC is "F4".
        /// </summary>
        private byte[] CreateWriteRegisterMsg(string Func, string value, string Reg)
        {
            string asciiMsg = ConvertSlaveAddressIntToString(_Config.SlaveAddress) + Func + Reg + value;
            byte[] msgToSend = new byte[LENGTH_READ_REGISTER_MSG];

            byte[] byteMsg = HexStringToByteArray(asciiMsg);
            byte[] bytes = System.Text.Encoding.Default.GetBytes(asciiMsg);
            byte[] lrc = CalculateLRC(byteMsg);

            msgToSend[0] = (byte)':';
            Array.Copy(bytes, 0, msgToSend, 1, bytes.Length);
            Array.Copy(lrc, 0, msgToSend, 13, lrc.Length);
            msgToSend[15] = BYTE_CR;
            msgToSend[16] = BYTE_LF;

            return msgToSend;
        }

        /// <summary>
        /// LRC is the two's complement of the low byte of the byte sum, returned as two uppercase
        /// ASCII hex characters.
        /// </summary>
        private byte[] CalculateLRC(byte[] bytes)
        {
            int sum = 0;

            byte checksum;
            string hex_string;

            foreach (byte item in bytes) sum += item;

            // The ~ operator promotes to int, so the final & 0xFF brings the result back to a
            // byte. For low byte 0x0C: ~12 + 1 = -12, and -12 & 0xFF = 0xF4. A sum with low byte 0
            // gives "00".
            checksum = (byte)(((~((byte)(sum & 0xFF))) + 0x01) & 0xFF);
            hex_string = checksum.ToString("X2");

            return new byte[] { (byte)hex_string[0], (byte)hex_string[1] };
        }



        /// <summary>
        /// Reads the string two characters at a time as hex bytes; an odd-length string makes the
        /// last Substring call throw.
        /// </summary>
        private byte[] HexStringToByteArray(string hex)
        {
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }
    }
}
