/*
 * Talks to an SMC HECR chiller over a serial port using Modbus ASCII frames: a ':' start, then the
 * address, function code, register and data as upper-case hex text, a two-character LRC, and CR
 * LF. Reads use function 03 and writes use function 06. UpdateMonitoringItems reads seven status
 * registers starting at 0x0040 and the set-temperature register 0x0051, and parses them into
 * MonitoringItems, which the getters then report from. Temperatures travel as hundredths of a
 * degree. Each exchange holds LockThis so a request and its reply finish before another is sent,
 * and in simulation most calls return at once.
 */
using System;
using System.CodeDom;
using System.Text;
using System.IO.Ports;

using Aurora.Api;
using Aurora.Api.Devices;
using Aurora.Api.Utils;

namespace AuroraChiller
{
    public class SmcChiller_HECR : SerialPortDevice, ISmcChiller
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
        public const byte BYTE_REQ_READ = 0x52; //'R'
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
        /// <summary>
        /// Cache filled by the two parsers; the running flag and target temperature getters read it
        /// instead of querying the device, so they are only as fresh as the last
        /// UpdateMonitoringItems.
        /// </summary>
        private SmcChiller_HECRMonitoringItems MonitoringItems;
        private bool bIsSimpleCommMode = false;
        /// <summary>
        /// Target temperature used in simulation; Init sets it to 10 and SetTargetTemp replaces it.
        /// </summary>
        private double SimulTargetTemp;
        #endregion

        #region Property
        public SmcChillerConfig _Config { get; set; }
        #endregion

        public SmcChiller_HECR(string deviceId)
            : base(deviceId)
        {
            MonitoringItems = new SmcChiller_HECRMonitoringItems();
            
        }
        /// <summary>
        /// Framework activation path; SmcChiller calls Open instead and does its own address check.
        /// </summary>
        protected override int DoActivate(IDeviceConfig config)
        {
            _Config = config as SmcChillerConfig;
            if (base.IsSimul)
                return 0;
            int result = base.Open(_Config.ConnConfig as SerialConnConfig);
            if (result != Err.NONE)
                return result;
            return Init();
        }

        /// <summary>
        /// Addresses outside 1..99 fail here; the frame carries the address as two hex digits.
        /// </summary>
        private int Init()
        {
            if (!IsValidSlaveAddress(_Config.SlaveAddress))
                return -1000000;
            if (base.IsSimul)
            {
                SimulTargetTemp = 10;
                return 0;
            }
            return Err.NONE;
        }
        /// <summary>
        /// The config is stored even when opening fails, and the frame builders read SlaveAddress
        /// from it.
        /// </summary>
        public int Open(SmcChillerConfig config)
        {
            int result = base.Open(config.ConnConfig as SerialConnConfig);
            _Config = config;
            return result;
        }
        /// <summary>
        /// Called by SmcChiller's Init and DoDeactivate to release the port.
        /// </summary>
        public int PortClose()
        {
            return base.Close();
        }
        #region APIs
        /// <summary>
        /// Only checks that the port is open, not that the chiller answers.
        /// </summary>
        public bool GetConnected()
        {
            if(!IsPortOpen())
            {
                Log.E("SMC Chiller Serial Port is NOT Open!", "GetConnected");
                return false;
            }
            return true;
        }

        public bool GetChillerRunningFlag()
        {
            // Bit 1 (mask 0x02) of the status register cached by ReadRegister; for example, status
            // 0x0003 gives true and 0x0001 gives false.
            return ((MonitoringItems.Status & 0x02) > 0);

        }
        #endregion

        private bool IsValidSlaveAddress(int slaveAddress)
        {
            return slaveAddress >= 1 && slaveAddress <= 99;
        }

        protected override int DoDeactivate()
        {
            if (base.IsSimul)
                return 0;
            return base.Close();
        }

        public int GetCurrentTemp(int Channel, out double temperature)
        {
            temperature = 0;
            return Err.NONE;
        }

        public int GetTargetTemp(int channel, out double temperature)
        {
            temperature = 0;
            return Err.NONE;
        }

        /// <summary>
        /// Outside simulation this is the value from the last successful ReadTargetTemp, not a
        /// fresh read.
        /// </summary>
        public int GetTargetTemp(out double temperature)
        {
            if (IsSimul)
            {
                temperature = SimulTargetTemp;
                return Err.NONE;
            }
            else
            {
                temperature = MonitoringItems.TargetTemp;
                return Err.NONE;
            }
        }

        /// <summary>
        /// 바이트 배열에서 Block Check Code(BCC) 생성
        /// </summary>
        /// <param name="msg">BCC를생성할바이트배열</param>
        /// <returns>생성된 BCC 바이트</returns>
        private static byte CalculateBcc(byte[] msg)
        {
            // XOR of all bytes: an empty array gives 0 and one byte gives that byte. For example,
            // {0x02, 0x31, 0x03} gives 0x02^0x31 = 0x33, then 0x33^0x03 = 0x30.
            if (msg.Length == 0)
                return 0;
            else if (msg.Length == 1)
                return msg[0];

            byte bcc = (byte)(msg[0] ^ msg[1]);
            for (int i = 2; i < msg.Length; ++i)
                bcc ^= msg[i];
            return bcc;
        }

        private static string ConvertSlaveAddressIntToString(int address)
        {
            // Two decimal digits with a leading zero, so 5 gives "05".
            return string.Format("{0:00}", address);
        }
        /// <summary>
        /// Reads the block of status registers first, then the set temperature. If either read
        /// fails, the error code of the first failed read is returned.
        /// </summary>
        public int UpdateMonitoringItems()
        {
            // The lock is re-entrant for the same thread, so ReadRegister and ReadTargetTemp can
            // take LockThis again inside it. Both reads are attempted even when the first one
            // fails.
            lock (LockThis)
            {
                if (base.IsSimul)
                    return 0;
                int result = ReadRegister();
                int targetResult = ReadTargetTemp();
                return result != Err.NONE ? result : targetResult;
            }
        }
        public IMonitoringItems GetMonitoringItems()
        {
            lock (LockThis)
            {
                // Taken under the same lock so the items are not read while an update is still
                // filling them.
                return MonitoringItems.Clone() as IMonitoringItems;
            }
        }
        private byte[] CreateReadRegisterMsg()
        {
            // Address as two upper-case hex digits, then function 03, start register 0040 and
            // count 0007. For address 1 the text is "010300400007"; its bytes 01 03 00 40 00 07
            // sum to 0x4B, whose LRC is 0xB5, so the frame is ":010300400007B5" followed by CR LF.
            var toSend = _Config.SlaveAddress.ToString("X2") + "0300400007";
            byte[] message = new byte[LENGTH_READ_REGISTER_MSG];

            byte[] data = HexStringToByteArray(toSend);
            byte[] ascii = Encoding.Default.GetBytes(toSend);
            byte[] checksum = CalculateLRC(data);
            // Layout: ':' at 0, the 12 text characters at 1..12, the LRC characters at 13..14, and
            // CR LF at 15..16. The fixed offsets fit because the text is 12 characters long.
            message[0] = (byte)':';
            Array.Copy(ascii, 0, message, 1, ascii.Length);
            Array.Copy(checksum, 0, message, 13, checksum.Length);
            message[15] = BYTE_CR;
            message[16] = BYTE_LF;
            return message;
        }
        private byte[] CreateReadTargetTempMsg()
        {
            // Same frame with start register 0051 and count 0001. For address 1 the bytes 01 03 00
            // 51 00 01 sum to 0x56, so the LRC is 0xAA.
            var toSend = _Config.SlaveAddress.ToString("X2") + "0300510001";
            byte[] message = new byte[LENGTH_READ_REGISTER_MSG];

            byte[] data = HexStringToByteArray(toSend);
            byte[] ascii = Encoding.Default.GetBytes(toSend);
            byte[] checksum = CalculateLRC(data);
            message[0] = (byte)':';
            Array.Copy(ascii, 0, message, 1, ascii.Length);
            Array.Copy(checksum, 0, message, 13, checksum.Length);
            message[15] = BYTE_CR;
            message[16] = BYTE_LF;
            return message;
        }
        private bool ParsingRegisterData(byte[] responseMsg)
        {
            // read address check
            if (responseMsg[3] != '0' || responseMsg[4] != '3')
                return false;
            // Together with function code "03" at characters 3..4, byte count 0x0E (14 bytes, the
            // seven registers asked for) confirms that the reply matches the block request.
            if (responseMsg[5] != '0' || responseMsg[6] != 'E')
                return false;

            // Each ASCII byte becomes one character, so string offsets match the byte offsets
            // checked above.
            var str = Encoding.Default.GetString(responseMsg);

            // Each register is four hex characters, starting at offset 7, and is divided by 100;
            // for example, "07D0" is 2000, which gives 20.00. A non-hex character makes
            // Int32.Parse throw, and nothing here catches it.
            int iTemp = Int32.Parse(str.Substring(7, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.InternalTemp = (double)iTemp / 100;

            int eTemp = Int32.Parse(str.Substring(11, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.ExternalTemp = (double)eTemp / 100;

            int aTemp = Int32.Parse(str.Substring(15, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.AverageTemp = (double)aTemp / 100;

            // Fourth register, at offset 19; its bit 1 drives GetChillerRunningFlag.
            int status = Int32.Parse(str.Substring(19, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.Status = status;

            int asF1 = Int32.Parse(str.Substring(23, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.AlamSt1 = asF1;

            int asF2 = Int32.Parse(str.Substring(27, 4), System.Globalization.NumberStyles.HexNumber);
            MonitoringItems.AlamSt2 = asF2;

            int vrf = Int32.Parse(str.Substring(31, 4), System.Globalization.NumberStyles.HexNumber);

            return true;
        }
        private bool ParsingTargetTempData(byte[] responseMsg)
        {
            // read address check
            if (responseMsg[3] != '0' || responseMsg[4] != '3')
                return false;
            // Byte count 02 means one register, the set temperature.
            if (responseMsg[5] != '0' || responseMsg[6] != '2')
                return false;

            var str = Encoding.Default.GetString(responseMsg);

            int iTemp = Int32.Parse(str.Substring(7, 4), System.Globalization.NumberStyles.HexNumber);
            // Same hundredths scaling as the register block; GetTargetTemp reports this value
            // outside simulation.
            MonitoringItems.TargetTemp = (double)iTemp / 100;

            return true;
        }
        private int ReadRegister()
        {
            // Checked before taking the lock; a closed port returns -4000000, while every other
            // failure here returns -1000000.
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "ReadRegister");
                return -4000000;
            }
            lock (LockThis)
            {
                var msg = CreateReadRegisterMsg();
                // write request msg
                if (base.Write(msg, 0))
                {
                    byte[] responseMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    // Reads one frame from ':' to LF into the buffer; a count of zero or less is
                    // treated as no reply, and parsing is skipped.
                    int iRead = ReadMessage(responseMsg, (byte)':', BYTE_LF);
                    if (iRead <= 0)
                    {
                        Log.E("ReadError", "ReadRegister");
                        return -1000000;
                    }
                    if(ParsingRegisterData(responseMsg) == false)
                    {
                        return -1000000;
                    }
                }
                else
                {
                    return -1000000;
                }
            }
            return Err.NONE;
        }
        private int ReadTargetTemp()
        {
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "ReadTargetTemp");
                return -4000000;
            }
            lock (LockThis)
            {
                var msg = CreateReadTargetTempMsg();
                // write request msg
                if (base.Write(msg, 0))
                {
                    byte[] responseMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    // Same single-frame read as ReadRegister; the fields are parsed only after a
                    // non-empty reply.
                    int iRead = ReadMessage(responseMsg, (byte)':', BYTE_LF);
                    if (iRead <= 0)
                    {
                        Log.E("ReadError", "ReadTargetTemp");
                        return -1000000;
                    }
                    if (ParsingTargetTempData(responseMsg) == false)
                    {
                        return -1000000;
                    }
                }
                else
                {
                    return -1000000;
                }
            }
            return Err.NONE;
        }

        public int SetRunStart(bool bStart)
        {
            if (base.IsSimul)
                return 0;
            // Control register value 1 starts cooling and 0 stops it. The write result is
            // returned.
            if (bStart)
            {
                return SetControlMode(1);
            }
            else
            {
                return SetControlMode(0);
            }
        }
        public int SetControlMode(int Value)
        {
            if (base.IsSimul)
                return 0;
            var Reg = "";
            var Func = "06";
            // The value is written as four upper-case hex digits, so 1 gives "0001", to register
            // 0050 with function 06.
            var value = Value.ToString("X04");
            Reg = "0050";
            return WriteRegister(Func, value, Reg);
        }
        public int SetTargetTemp(string channel, double value)
        {
            return Err.NONE;
        }
        public int SetTargetTemp(double value)
        {
            if (base.IsSimul)
            {
                SimulTargetTemp = value;
                return Err.NONE;
            }
            else
            {
                var Reg = "";
                // The cast truncates toward zero, so 25.37 becomes 2537 and is sent as "09E9".
                int iTemp = (int)(value * 100);
                var Func = "06";
                var sTemp = iTemp.ToString("X04");
                Reg = "0051";
                return WriteRegister(Func, sTemp, Reg);
            }
        }
       
        private int WriteRegister(string Func, string value, string Reg)
        {
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "WriteRegister");
                return -4000000;
            }
            lock (LockThis)
            {
                // The reply is read to keep the line in step; only its function code is checked,
                // which an exception reply carries with 0x80 added.
                var msg = CreateWriteRegisterMsg(Func, value, Reg);
                // write request msg
                if (base.Write(msg, 0))
                {
                    byte[] responseMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    int iRead = ReadMessage(responseMsg, (byte)':', BYTE_LF);
                    if (iRead <= 0)
                    {
                        Log.E("ReadError", "WriteRegister");
                        return -1000000;
                    }
                    if (responseMsg[3] != msg[3] || responseMsg[4] != msg[4])
                    {
                        return -1000000;
                    }
                }
                else
                {
                    return -1000000;
                }
            }
            return Err.NONE;
        }
        private byte[] CreateWriteRegisterMsg(string Func, string value, string Reg)
        {
            // For address 1, function 06, register 0051 and value "09E9", the text is
            // "0106005109E9". Its bytes sum to 330 (0x14A), the low byte 0x4A gives an LRC of
            // 0xB6, and the frame is ":0106005109E9B6" plus CR LF.
            var toSend = _Config.SlaveAddress.ToString("X2") + Func + Reg + value;
            // The 17-byte read length is reused because a write text is also 12 characters.
            byte[] message = new byte[LENGTH_READ_REGISTER_MSG];

            byte[] data = HexStringToByteArray(toSend);
            byte[] ascii = Encoding.Default.GetBytes(toSend);
            byte[] checksum = CalculateLRC(data);
            message[0] = (byte)':';
            Array.Copy(ascii, 0, message, 1, ascii.Length);
            Array.Copy(checksum, 0, message, 13, checksum.Length);
            message[15] = BYTE_CR;
            message[16] = BYTE_LF;
            return message;
        }
        //LRC: Longitudinal Redundancy Check
        private byte[] CalculateLRC(byte[] bytes)
        {
            int sum = 0;
            foreach (byte b in bytes)
            {
                sum += b;
            }
            // Keeps the low 8 bits of the sum and takes the two's complement, so the data bytes
            // plus the LRC add to 0 modulo 256. The result is returned as two ASCII hex characters
            // for the frame.
            byte checksum = (byte)((~(byte)(sum & 0xFF) + 1) & 0xFF);
            string checksumasString = checksum.ToString("X2");
            return new byte[2] { (byte)checksumasString[0], (byte)checksumasString[1] };
        }
        private byte[] HexStringToByteArray(string hex)
        {
            // Expects an even-length string of hex pairs, and each pair becomes one byte, so
            // "0103" gives {0x01, 0x03}. With an odd length, the last Substring runs past the end
            // and throws.
            int hexlen = hex.Length;
            byte[] ret = new byte[hexlen / 2];
            for (int i = 0; i < hexlen; i += 2)
            {
                ret[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return ret;
        }
    }
}
