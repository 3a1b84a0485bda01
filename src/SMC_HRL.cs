/*
 * Drives a serial-connected chiller through two ASCII framings. The first is an STX/ETX frame with
 * an optional XOR BCC, used for single-command reads such as PV1 and LOC. The second is a
 * ':'-prefixed hex frame with an LRC and CR LF, used to read a register block and to write single
 * registers. UpdateMonitoringItems is the polling entry point: it reads the block, parses its hex
 * fields into the shared MonitoringItems object and grades CH1 against the configured ranges, and
 * the temperature and running getters return those cached values. Each exchange writes one request
 * and reads one reply under LockThis, and _Config must be set by activation first because it
 * supplies the address and BCC setting.
 */
using Aurora.Api;
using Aurora.Api.Devices;
using System;
using System.Globalization;
using System.Text;

namespace AuroraChiller
{
    /// <summary>
    /// Simulation mode (IsSimul) short-circuits most calls before any port access. The remaining
    /// calls either return cached register values or perform one locked serial request/reply.
    /// </summary>
    public class SmcChiller_HRL : SerialPortDevice, ISmcChiller
    {
        /// <summary>
        /// Set by DoActivate or by Open(SmcChillerConfig). Every frame builder reads SlaveAddress
        /// from it, and AppendBcc and ValidateBcc read BccEnable from it, so no exchange can run
        /// before it is assigned.
        /// </summary>
        public SmcChillerConfig _Config { get; set; }

        #region SMC 프로토콜 상수 정의

        public const byte BYTE_STX = 0x02;  // Header
        public const byte BYTE_ETX = 0x03;  // Tail
        public const byte BYTE_ACK = 0x06;  // Response
        public const byte BYTE_NAK = 0x15;  // Response
        public const byte BYTE_0 = 0x30;  // Response '0'
        public const byte BYTE_1 = 0x31;  // Response '1'
        public const byte BYTE_5 = 0x35;  // Response '5'
        public const byte BYTE_CR = 0x0D;
        public const byte BYTE_LF = 0x0A;
        /// <summary>
        /// Three-character command codes copied verbatim into bytes 4..6 of an STX/ETX request and
        /// compared against bytes 4..6 of the reply.
        /// </summary>
        public const string CMD_PV1 = "PV1";
        public const string CMD_SV1 = "SV1";
        public const string CMD_LOC = "LOC";
        public const string CMD_STR = "STR";
        public const byte BYTE_REQ_READ = 0x52;  // Request R
        public const byte BYTE_REQ_WRITE = 0x57;  // Request W

        /// <summary>
        /// Read request size: STX(1) + address(2) + 'R'(1) + command(3) + ETX(1) = 8 bytes, growing
        /// to 9 when AppendBcc adds a BCC.
        /// </summary>
        public const byte LENGTH_READ_REQUEST_MSG = 8;
        public const byte LENGTH_WRITE_REQUEST_MSG = 13;
        public const byte LENGTH_SAVE_REQUEST_MSG = 8;
        /// <summary>
        /// Size of the receive buffer for STX/ETX replies; ValidateBcc treats the buffer's last
        /// byte as the BCC, so a BCC-enabled reply must end exactly at this length.
        /// </summary>
        public const byte LENGTH_RESPONSE_MSG = 14;

        public const byte LENGTH_SLAVE_ADDRESS = 2;
        public const byte LENGTH_WRITE_ADDRESS = 4;
        public const byte LENGTH_CMD = 3;
        public const byte LENGTH_DATA_INTEGER = 4;
        public const byte LENGTH_DATA_DECIMAL_FRACTION = 1;
        public const byte LENGTH_DATA = 4;

        /// <summary>
        /// Register frame size: ':'(1) + 12 hex characters + LRC(2) + CR(1) + LF(1) = 17 bytes,
        /// shared by the read and write register builders.
        /// </summary>
        public const byte LENGTH_READ_REGISTER_MSG = 17;
        /// <summary>
        /// Receive buffer for ':'...LF replies; ParsingRegisterData reads characters up to index
        /// 86, so a register block must fit within this bound.
        /// </summary>
        public const byte LENGTH_RESPONSE_REGISTER_MSG = 255;

        #endregion SMC 프로토콜 상수 정의

        /// <summary>
        /// Shared between the polling thread and readers; UpdateMonitoringItems and
        /// GetMonitoringItems touch it under LockThis, while ParsingRegisterData overwrites its
        /// fields one by one.
        /// </summary>
        private SmcChiller_HRLMonitoringItems MonitoringItems;

        /// <summary>
        /// When true, UpdateMonitoringItems and GetCurrentTemp use the STX/ETX PV1 read instead of
        /// the register block; it starts false, so the register path is the default.
        /// </summary>
        private bool bIsSimpleCommMode = false;
        /// <summary>
        /// Setpoint used in simulation: SetTargetTemp stores into it, GetTargetTemp returns it, and
        /// GetCurrentTemp scatters readings around it.
        /// </summary>
        private double SimulTargetTemp = 0;
        public SmcChiller_HRL(string deviceId)
            : base(deviceId)
        {
            MonitoringItems = new SmcChiller_HRLMonitoringItems();
        }

        /// <summary>
        /// In simulation this returns before Open and Init, so the port stays closed and the slave
        /// address is not range-checked.
        /// </summary>
        protected override int DoActivate(IDeviceConfig config)
        {
            _Config = config as SmcChillerConfig;

            if (IsSimul)
            {
                return ErrorCodeEnum.ERR_NOERROR;
            }

            // The cast with as yields null for a non-serial connection config, and the result is
            // handed straight to the base Open.
            int ret = Open(_Config.ConnConfig as SerialConnConfig);
            if (ret != ErrorCodeEnum.ERR_NOERROR)
            {
                return ret;
            }

            return Init();
        }

        /// <summary>
        /// Opens first and stores the config afterwards regardless of the open result, so _Config
        /// is replaced even when the port fails to open.
        /// </summary>
        public int Open(SmcChillerConfig config)
        {
            int ret = Open(config.ConnConfig as SerialConnConfig);
            _Config = config;
            return ret;
        }

        public int PortClose()
        {
            return Close();
        }

        /// <summary>
        /// Rejects addresses outside 1..99 with -1000000. Two digits suffice for both address
        /// forms: "{0:00}" gives "99" and "X2" gives "63".
        /// </summary>
        private int Init()
        {
            if (IsValidSlaveAddress(_Config.SlaveAddress) == false)
            {
                return -1000000;
            }

            if (IsSimul == true)
            {
                SimulTargetTemp = 10;
            }

            return ErrorCodeEnum.ERR_NOERROR;
        }

        /// <summary>
        /// Reports only whether the port is open; it sends nothing to the chiller, so an unpowered
        /// chiller on an open port still reads as connected.
        /// </summary>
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
        /// Returns -1 unless both reads succeed, otherwise the eTemperatureStatus value as an int.
        /// The ranges come from MonitoringItems, which UpdateMonitoringItems refreshes from
        /// _Config, so they reflect the last update rather than the current config.
        /// </summary>
        public int GetTemperatureStatus(int Channel)
        {
            double targetTemp = 0;
            double currentTemp = 0;
            int Status = -1;
            int getTargetTempStatus = GetTargetTemp(Channel, out targetTemp);
            int getCurrentTempStatus = GetCurrentTemp(Channel, out currentTemp);
            if (getTargetTempStatus == ErrorCodeEnum.ERR_NOERROR && getCurrentTempStatus == ErrorCodeEnum.ERR_NOERROR)
            {
                Status = (int)ValidateTemp(targetTemp, currentTemp, MonitoringItems.WarningRange, MonitoringItems.ErrorRange);
            }

            return Status;
        }

        /// <summary>
        /// Tests bit 1 of the status word parsed from the register block: Status 0x0003 gives true,
        /// 0x0001 gives false. Before any successful ReadRegister it reflects whatever
        /// MonitoringItems started with.
        /// </summary>
        public bool GetChillerRunningFlag()
        {
            return (MonitoringItems.Status & 0x02) > 0;
        }

        /// <summary>
        /// Inclusive range: 1 and 99 pass, while 0 and 100 fail.
        /// </summary>
        private bool IsValidSlaveAddress(int slaveAddress)
        {
            return (1 <= slaveAddress && slaveAddress <= 99);
        }

        protected override int DoDeactivate()
        {
            if (IsSimul)
            {
                return ErrorCodeEnum.ERR_NOERROR;
            }

            return Close();
        }

        public int GetTargetTemp(out double temperature)
        {
            temperature = 0;
            return ErrorCodeEnum.ERR_NOERROR;
        }

        /// <summary>
        /// Channel 1,2번 채널에 대해 Target Temp를 읽어 옴
        /// </summary>
        /// <param name="Channel"></param>
        /// <param name="temperature"></param>
        /// <returns></returns>
        public int GetTargetTemp(int Channel, out double temperature)
        {
            // Outside simulation no serial I/O happens here; the value is the one cached by the
            // last ParsingRegisterData.
            if (IsSimul)
            {

                temperature = SimulTargetTemp;
                return ErrorCodeEnum.ERR_NOERROR;
            }
            else
            {
                // Only 1 selects CH1; any other number, including 0 or 3, returns the CH2 cache.
                if (Channel == 1)
                {
                    temperature = MonitoringItems.TargetTempCH1;
                }
                else
                {
                    temperature = MonitoringItems.TargetTempCH2;
                }
                return ErrorCodeEnum.ERR_NOERROR;
            }
        }

        /// <summary>
        /// Channel is honoured only for the cached register values; the simulated and PV1 paths
        /// return one temperature for any channel.
        /// </summary>
        public int GetCurrentTemp(int Channel, out double temperature)
        {
            if (IsSimul)
            {
                //실측온도 = Target 온도 + 범위 내 랜덤값
                double tempRange = 5.0;
                // NextDouble is in [0,1), so this spans [-5, +5): for example, 0.8 gives (0.3)*2*5
                // = 3.0, added to the target.
                double randTemp = (new System.Random().NextDouble() - 0.5) * 2.0 * tempRange;
                temperature = SimulTargetTemp + randTemp;
                return ErrorCodeEnum.ERR_NOERROR;
            }
            else
            {
                // In register mode this returns whatever ParsingRegisterData last stored, with no
                // request sent.
                if (bIsSimpleCommMode == false)
                {
                    if (Channel == 1)
                    {
                        temperature = MonitoringItems.CurrentTempCH1;
                    }
                    else
                    {
                        temperature = MonitoringItems.CurrentTempCH2;
                    }
                    return ErrorCodeEnum.ERR_NOERROR;
                }
                else
                {
                    // A failed read leaves temperature at 0 and returns the negative error code
                    // from ReadDoubleData.
                    return ReadDoubleData(CMD_PV1, out temperature);
                }
            }
        }

        // 0: Key Lock Off / 1: L1 / 2: L2 / 3: L3
        public int ReadKeyLockSetting(out int settingValue)
        {
            if (IsSimul)
            {
                settingValue = 0;
                return ErrorCodeEnum.ERR_NOERROR;
            }
            // Sends "LOC" through the STX/ETX frame and returns the reply's data field parsed as a
            // decimal integer.
            return ReadIntData(CMD_LOC, out settingValue);
        }

        /// <summary>
        /// Returns -4000000 when the port is closed, and -1000000 when the write fails, no reply
        /// arrives or validation fails; readData stays 0 in each failure case.
        /// </summary>
        private int ReadDoubleData(string cmd, out double readData)
        {
            readData = 0;

            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "ReadDoubleData");
                return -4000000;
            }

            // The lock covers both the write and the read, so another thread's request cannot slip
            // in between and steal this reply.
            lock (LockThis)
            {
                byte[] writeMsg = CreateReadRequestMsg(cmd);
                if (Write(writeMsg))
                {
                    byte[] readMsg = new byte[LENGTH_RESPONSE_MSG];
                    // Waits for a frame bounded by STX/ETX into a 14-byte buffer.
                    int recvByte = ReadMessage(readMsg, BYTE_STX, BYTE_ETX);
                    if (recvByte <= 0)
                    {
                        Log.E("ReadError", "ReadDoubleData");
                        return -1000000;
                    }
                    else
                    {
                        // Validation includes the command check, so a reply echoing a different
                        // command is rejected as Unknown.
                        ChillerErrorCode ChillerErr = ValidateReadResponse(readMsg, cmd);
                        if (ChillerErr != ChillerErrorCode.NoError)
                        {
                            Log.E("ExceptionCode : {0}", ChillerErr.ToString());
                            return -1000000;
                        }
                        else
                        {
                            // Parses the four characters after the command;
                            // ConvertDataStringToDouble is then applied to them.
                            readData = ExtractDoubleData(readMsg);
                        }
                    }
                }
                else
                {
                    return -1000000;
                }
            }

            return ErrorCodeEnum.ERR_NOERROR;
        }

        /// <summary>
        /// Same exchange and error codes as ReadDoubleData, differing only in parsing the data
        /// field as a decimal integer.
        /// </summary>
        private int ReadIntData(string cmd, out int readData)
        {
            readData = 0;

            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "ReadIntData");
                return -4000000;
            }

            lock (LockThis)
            {
                byte[] writeMsg = CreateReadRequestMsg(cmd);
                if (Write(writeMsg))
                {
                    byte[] readMsg = new byte[LENGTH_RESPONSE_MSG];
                    int recvByte = ReadMessage(readMsg, BYTE_STX, BYTE_ETX);
                    if (recvByte <= 0)
                    {
                        Log.E("ReadError", "ReadIntData");
                        return -1000000;
                    }
                    else
                    {
                        ChillerErrorCode ChillerErr = ValidateReadResponse(readMsg, cmd);
                        if (ChillerErr != ChillerErrorCode.NoError)
                        {
                            Log.E("ExceptionCode : {0}", ChillerErr.ToString());
                            return -1000000;
                        }
                        else
                        {
                            readData = ExtractIntData(readMsg);
                        }
                    }
                }
                else
                {
                    return -1000000;
                }
            }

            return ErrorCodeEnum.ERR_NOERROR;
        }

        

        /// <summary>
        /// Example for address 1 and "PV1": STX '0' '1' 'R' 'P' 'V' '1' ETX, then one BCC byte when
        /// BCC is enabled.
        /// </summary>
        private byte[] CreateReadRequestMsg(string cmd)
        {
            byte[] writeMsg = new byte[LENGTH_READ_REQUEST_MSG];
            byte[] cmdBytes = Encoding.Default.GetBytes(cmd);
            byte[] slaveAddressBytes = GetSlaveAddress();

            writeMsg[0] = BYTE_STX;
            Array.Copy(slaveAddressBytes, 0, writeMsg, 1, LENGTH_SLAVE_ADDRESS);
            writeMsg[3] = BYTE_REQ_READ;
            Array.Copy(cmdBytes, 0, writeMsg, 4, LENGTH_CMD);
            // ETX is written into the last slot before AppendBcc runs, so the BCC covers STX
            // through ETX.
            writeMsg[writeMsg.Length - 1] = BYTE_ETX;

            writeMsg = AppendBcc(writeMsg);
            return writeMsg;
        }

        public int SetTargetTemp(double temperature)
        {
            temperature = 0;
            return ErrorCodeEnum.ERR_NOERROR;
        }

        /// <summary>
        /// writeData must supply at least four bytes; they are copied right after the three command
        /// bytes, starting at index 7.
        /// </summary>
        private byte[] CreateWriteRequestMsg(string cmd, string writeData)
        {
            byte[] writeMsg = new byte[LENGTH_WRITE_REQUEST_MSG];
            byte[] cmdBytes = Encoding.Default.GetBytes(cmd);
            byte[] slaveAddressBytes = GetSlaveAddress();
            byte[] writeDataBytes = Encoding.Default.GetBytes(writeData);

            writeMsg[0] = BYTE_STX;
            Array.Copy(slaveAddressBytes, 0, writeMsg, 1, LENGTH_SLAVE_ADDRESS);
            writeMsg[3] = BYTE_REQ_WRITE;
            Array.Copy(cmdBytes, 0, writeMsg, 4, LENGTH_CMD);
            Array.Copy(writeDataBytes, 0, writeMsg, (4 + LENGTH_CMD), LENGTH_WRITE_ADDRESS);
            writeMsg[writeMsg.Length - 1] = BYTE_ETX;

            writeMsg = AppendBcc(writeMsg);
            return writeMsg;
        }

        /// <summary>
        /// Formats the address as two decimal digits, for example 5 gives "05"; only the first two
        /// bytes are used, which is why Init limits the address to 1..99.
        /// </summary>
        private byte[] GetSlaveAddress()
        {
            return Encoding.Default.GetBytes(ConvertSlaveAddressIntToString(_Config.SlaveAddress));
        }

        /// <summary>
        /// Returns the same array when BCC is disabled; otherwise it returns a new array one byte
        /// longer that ends with the BCC.
        /// </summary>
        private byte[] AppendBcc(byte[] msg)
        {
            if (_Config.BccEnable == false)
            {
                return msg;
            }
            byte[] msgWithBcc = new byte[msg.Length + 1];
            Array.Copy(msg, msgWithBcc, msg.Length);
            msgWithBcc[msgWithBcc.Length - 1] = CalculateBcc(msg);
            return msgWithBcc;
        }

        /// <summary>
        /// XOR of every byte. For {0x02, 0x30, 0x03}: 0x02^0x30 = 0x32, then ^0x03 = 0x31. The
        /// empty and single-byte cases give the same values the fold would.
        /// </summary>
        private static byte CalculateBcc(byte[] msg)
        {
            if (msg.Length == 0)
            {
                return 0;
            }
            if (msg.Length == 1)
            {
                return msg[0];
            }
            byte result = (byte)(msg[0] ^ msg[1]);
            for (int i = 2; i < msg.Length; i++)
            {
                result = (byte)(result ^ msg[i]);
            }
            return result;
        }

        /// <summary>
        /// Read replies must echo the requested command; write replies skip that check.
        /// </summary>
        private ChillerErrorCode ValidateReadResponse(byte[] msg, string cmd)
        {
            return Validate(msg, cmd, true);
        }

        private ChillerErrorCode ValidateWriteResponse(byte[] msg, string cmd)
        {
            return Validate(msg, cmd, false);
        }

        private ChillerErrorCode Validate(byte[] msg, string cmd, bool enableCmdCheck)
        {
            // Checks run in a fixed order and the first failure decides the result: empty buffer,
            // command mismatch, BCC, then the ACK byte. Only a reply that reaches the last branch
            // is mapped to a device error code.
            if (msg.Length == 0)
            {
                return ChillerErrorCode.Unknown;
            }
            else if (enableCmdCheck == true && ExtractCmd(msg) != cmd)
            {
                return ChillerErrorCode.Unknown;
            }
            else if (ValidateBcc(msg) == false)
            {
                return ChillerErrorCode.BccError;
            }
            else if (ExtractAck(msg) == BYTE_ACK)
            {
                return ChillerErrorCode.NoError;
            }
            else
            {
                return ExtractErrorCode(msg);
            }
        }

        /// <summary>
        /// With BCC enabled, the buffer minus its last byte must start with STX and end with ETX.
        /// That byte must equal the XOR of everything before it, so the frame has to fill the whole
        /// buffer.
        /// </summary>
        private bool ValidateBcc(byte[] msg)
        {
            if (_Config.BccEnable == false)
            {
                return true;
            }
            // An empty buffer would make this length -1, so callers must pass a non-empty array.
            byte[] msgWithoutBcc = new byte[msg.Length - 1];
            Array.Copy(msg, 0, msgWithoutBcc, 0, msgWithoutBcc.Length);
            if (msgWithoutBcc[0] != BYTE_STX || msgWithoutBcc[msgWithoutBcc.Length - 1] != BYTE_ETX)
            {
                return false;
            }
            return CalculateBcc(msgWithoutBcc) == ExtractBcc(msg);
        }

        private byte ExtractAck(byte[] msg)
        {
            return msg[3];
        }

        /// <summary>
        /// The byte after the ACK/NAK position is an ASCII digit: '3' gives ChillerErrorCode 3.
        /// </summary>
        private ChillerErrorCode ExtractErrorCode(byte[] msg)
        {
            return (ChillerErrorCode)(msg[4] - BYTE_0);
        }

        /// <summary>
        /// Decodes the whole buffer, then takes characters 4..6, the command echo.
        /// </summary>
        private string ExtractCmd(byte[] msg)
        {
            return Encoding.Default.GetString(msg).Substring(4, LENGTH_CMD);
        }

        /// <summary>
        /// The data field starts right after the command echo, at index 7, and is LENGTH_DATA
        /// characters long.
        /// </summary>
        private double ExtractDoubleData(byte[] msg)
        {
            return ConvertDataStringToDouble(Encoding.Default.GetString(msg).Substring(4 + LENGTH_CMD, LENGTH_DATA));
        }

        private int ExtractIntData(byte[] msg)
        {
            return ConvertDataStringToInt(Encoding.Default.GetString(msg).Substring(4 + LENGTH_CMD, LENGTH_DATA));
        }

        private byte ExtractBcc(byte[] msg)
        {
            return msg[msg.Length - 1];
        }

        private static int ConvertSlaveAddressStringToInt(string addressStr)
        {
            return Convert.ToInt32(addressStr);
        }

        private static string ConvertSlaveAddressIntToString(int address)
        {
            // Zero-pads to two digits: 7 gives "07" and 42 gives "42".
            return string.Format("{0:00}", address);
        }

        /// <summary>
        /// Needs at least five characters: four integer digits followed by one tenths digit, for
        /// example "00235" gives 23 + 5*0.1 = 23.5.
        /// </summary>
        private static double ConvertDataStringToDouble(string valueStr)
        {
            string valueInteger = valueStr.Substring(0, LENGTH_DATA_INTEGER);
            string valueFraction = valueStr.Substring(LENGTH_DATA_INTEGER, LENGTH_DATA_DECIMAL_FRACTION);
            return Convert.ToDouble(valueInteger) + Convert.ToDouble(valueFraction) * 0.1;
        }

        /// <summary>
        /// Scales to tenths and pads to four digits: 23.5 gives 235 and then "0235".
        /// </summary>
        private static string ConvertDataDoubleToString(double value)
        {
            return string.Format("{0:0000}", value * 10);
        }

        private static int ConvertDataStringToInt(string valueStr)
        {
            return Convert.ToInt32(valueStr);
        }

        /// <summary>
        /// Pads to four digits: 7 gives "0007".
        /// </summary>
        private static string ConvertDataIntToString(int value)
        {
            return string.Format("{0:0000}", value);
        }

        /// <summary>
        /// The whole update runs under LockThis. ReadRegister takes the same lock again, which
        /// works because Monitor locks are re-entrant. A failed register read returns its error
        /// code and an exception returns -1000000, leaving the status as it was.
        /// </summary>
        public int UpdateMonitoringItems()
        {
            lock (LockThis)
            {
                try
                {
                    // This path fills only the CH1 values and grades them; the CH2 cache is left
                    // untouched.
                    if (bIsSimpleCommMode == true)
                    {
                        double TempData;

                        if (GetCurrentTemp(1, out TempData) == ErrorCodeEnum.ERR_NOERROR)  //Get CH1 Current Temp
                        {
                            MonitoringItems.CurrentTempCH1 = TempData;
                        }
                        if (IsSimul == true)    //Get CH1 Target Temp
                        {
                            MonitoringItems.TargetTempCH1 = SimulTargetTemp;
                        }
                        else
                        {
                            if (GetTargetTemp(2, out TempData) == ErrorCodeEnum.ERR_NOERROR)
                            {
                                MonitoringItems.TargetTempCH1 = TempData;
                            }
                        }
                        MonitoringItems.WarningRange = _Config.WarningRange;
                        MonitoringItems.ErrorRange = _Config.ErrorRange;
                        MonitoringItems.TempStatus = ValidateTemp(MonitoringItems.TargetTempCH1, MonitoringItems.CurrentTempCH1, MonitoringItems.WarningRange, MonitoringItems.ErrorRange);
                    }
                    else
                    {
                        // In simulation the ranges and TempStatus are left as they were, since no
                        // register read takes place.
                        if (IsSimul == true)
                            return ErrorCodeEnum.ERR_NOERROR;

                        // ParsingRegisterData writes fields one at a time, so a malformed hex
                        // field throws midway and the catch returns -1000000, leaving the fields
                        // parsed before it updated.
                        int ret = ReadRegister();
                        if (ret != ErrorCodeEnum.ERR_NOERROR)
                        {
                            return ret;
                        }

                        // Ranges are copied from _Config on every successful update, so a config
                        // change takes effect on the next poll.
                        MonitoringItems.WarningRange = _Config.WarningRange;
                        MonitoringItems.ErrorRange = _Config.ErrorRange;
                        MonitoringItems.TempStatus = ValidateTemp(MonitoringItems.TargetTempCH1, MonitoringItems.CurrentTempCH1, MonitoringItems.WarningRange, MonitoringItems.ErrorRange);
                    }

                    return ErrorCodeEnum.ERR_NOERROR;
                }
                catch
                {
                    // Any exception, including parse failures from the reply, becomes -1000000
                    // without logging.
                    return -1000000;
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive and measured on |current - target|. With target 20, warning 1
        /// and error 3: current 20.8 is OK, 18.5 (gap -1.5) is WARNING_LOW, and 24 (gap 4) is
        /// ERROR_HIGH.
        /// </summary>
        private static eTemperatureStatus ValidateTemp(double targetTemp, double currentTemp, double warningRange, double errorRange)
        {
            double tempGap = currentTemp - targetTemp;
            if (Math.Abs(tempGap) <= warningRange)
            {
                return eTemperatureStatus.OK;
            }
            else if (Math.Abs(tempGap) <= errorRange)
            {
                return tempGap < 0 ? eTemperatureStatus.WARNING_LOW : eTemperatureStatus.WARNING_HIGH;
            }
            else
            {
                return tempGap < 0 ? eTemperatureStatus.ERROR_LOW : eTemperatureStatus.ERROR_HIGH;
            }
        }

        /// <summary>
        /// Calls Clone under the same lock that UpdateMonitoringItems holds, so the copy is never
        /// taken while an update is halfway through.
        /// </summary>
        public IMonitoringItems GetMonitoringItems()
        {
            lock (LockThis)
            {
                return MonitoringItems.Clone() as IMonitoringItems;
            }
        }

        #region SMC 프로토콜 신규 
        private byte[] CreateReadRegisterMsg()
        {
            // The slave address is one byte in two hex digits (1..99 gives "01".."63"), or the
            // 12-character body shifts and the copies at 13 and 15 overwrite or truncate it.
            string strMsg = _Config.SlaveAddress.ToString("X2") + "0400300014";
            // Worked example for address 1: "010400300014" converts to bytes 01 04 00 30 00 14,
            // which sum to 0x49. The LRC is 0x100 - 0x49 = 0xB7, so the frame is ":010400300014B7"
            // followed by CR LF.
            byte[] writeMsg = new byte[LENGTH_READ_REGISTER_MSG];
            byte[] msg = HexStringToByteArray(strMsg);
            byte[] cmdBytes = Encoding.Default.GetBytes(strMsg);
            // The LRC is computed over the binary bytes of the hex string, not over its ASCII
            // characters.
            byte[] LRCBytes = CalculateLRC(msg);

            writeMsg[0] = (byte)':';
            Array.Copy(cmdBytes, 0, writeMsg, 1, cmdBytes.Length);
            Array.Copy(LRCBytes, 0, writeMsg, 13, LRCBytes.Length);
            writeMsg[15] = (byte)'\r';
            writeMsg[16] = (byte)'\n';

            return writeMsg;
        }

        private byte[] CreateReadRegisterMsg2()
        {
            byte[] writeMsg = new byte[LENGTH_READ_REGISTER_MSG];
            byte[] slaveAddressBytes = GetSlaveAddress();

            writeMsg[0] = (byte)':';
            Array.Copy(slaveAddressBytes, 0, writeMsg, 1, LENGTH_SLAVE_ADDRESS);
            writeMsg[3] = 0x30;
            writeMsg[4] = 0x33;
            writeMsg[5] = 0x30;
            writeMsg[6] = 0x30;
            writeMsg[7] = 0x30;
            writeMsg[8] = 0x42;
            writeMsg[9] = 0x30;
            writeMsg[10] = 0x30;
            writeMsg[11] = 0x30;
            writeMsg[12] = 0x30;
            writeMsg[13] = 0x46;
            writeMsg[14] = 0x31;
            writeMsg[15] = BYTE_CR;
            writeMsg[16] = BYTE_LF;

            return writeMsg;
        }

        /// <summary>
        /// The reply must carry '0''4' at indexes 3..4 and '2''8' at 5..6. Data then follows as
        /// four-hex-character fields from index 7 through index 86, which is twenty fields.
        /// </summary>
        private bool ParsingRegisterData(byte[] responseMsg)
        {
            if (responseMsg[3] == 0x30 && responseMsg[4] == 0x34)
            {
                if (responseMsg[5] == 0x32 && responseMsg[6] == 0x38) //28
                {
                    string strTmp = System.Text.Encoding.Default.GetString(responseMsg);
                    // Each field is parsed as unsigned hex and divided by 10, so "00EB" (235)
                    // gives 23.5 and the range is 0.0..6553.5 with no negative values.
                    int nMsgHex = int.Parse(strTmp.Substring(7, 4), System.Globalization.NumberStyles.HexNumber);
                    MonitoringItems.CurrentTempCH1 = nMsgHex / 10.0;

                    nMsgHex = int.Parse(strTmp.Substring(11, 4), System.Globalization.NumberStyles.HexNumber);
                    MonitoringItems.CurrentTempCH2 = nMsgHex / 10.0;

                    nMsgHex = int.Parse(strTmp.Substring(15, 4), System.Globalization.NumberStyles.HexNumber);

                    strTmp.Substring(19, 4);    //15, 17 : 예비
                    nMsgHex = int.Parse(strTmp.Substring(23, 4), System.Globalization.NumberStyles.HexNumber);
                    strTmp.Substring(27, 4);    //19, 21 : 예비
                    strTmp.Substring(31, 4);    //23 : 예비
                    strTmp.Substring(35, 4);    //25 : 예비
                    strTmp.Substring(39, 4);    //27 : 예비
                    strTmp.Substring(43, 4);    //29 : 예비
                    strTmp.Substring(47, 4);    //21 : 예비

                    strTmp.Substring(51, 4);    //33, 35 : 예비

                    // The status word read by GetChillerRunningFlag comes from the field at index
                    // 55.
                    nMsgHex = int.Parse(strTmp.Substring(55, 4), System.Globalization.NumberStyles.HexNumber);
                    MonitoringItems.Status = nMsgHex;

                    nMsgHex = int.Parse(strTmp.Substring(59, 4), System.Globalization.NumberStyles.HexNumber);
                    MonitoringItems.AlamSt1 = nMsgHex;

                    nMsgHex = int.Parse(strTmp.Substring(63, 4), System.Globalization.NumberStyles.HexNumber);
                    MonitoringItems.AlamSt2 = nMsgHex;

                    nMsgHex = int.Parse(strTmp.Substring(67, 4), System.Globalization.NumberStyles.HexNumber);
                    MonitoringItems.AlamSt3 = nMsgHex;

                    // Setpoints are read back from the same block: CH1 from index 71 and CH2 from
                    // index 75, both in tenths.
                    nMsgHex = int.Parse(strTmp.Substring(71, 4), System.Globalization.NumberStyles.HexNumber);
                    MonitoringItems.TargetTempCH1 = nMsgHex / 10.0;

                    nMsgHex = int.Parse(strTmp.Substring(75, 4), System.Globalization.NumberStyles.HexNumber);
                    MonitoringItems.TargetTempCH2 = nMsgHex / 10.0;

                    strTmp.Substring(79, 4);    //53, 55 : 예비
                    strTmp.Substring(83, 4);
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests one bit of the first data field. For field "0005" and RequestAddress 2, 5 &amp; 4
        /// = 4 gives true; C# masks the shift count to five bits, so 33 tests bit 1.
        /// </summary>
        private bool ParsingAllRequestData(byte[] responseMsg, int RequestAddress)
        {
            if (responseMsg[3] == 0x30 && responseMsg[4] == 0x34)
            {
                string strTmp = System.Text.Encoding.Default.GetString(responseMsg);
                int nMsgHex = int.Parse(strTmp.Substring(7, 4), System.Globalization.NumberStyles.HexNumber);

                if ((nMsgHex & (1 << RequestAddress)) > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns -4000000 when the port is closed, and -1000000 when the write fails, no reply
        /// arrives or the reply fails ParsingRegisterData.
        /// </summary>
        private int ReadRegister()
        {
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "ReadRegister");
                return -4000000;
            }

            lock (LockThis)
            {
                byte[] writeMsg = CreateReadRegisterMsg();

                if (Write(writeMsg))
                {
                    byte[] readMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    // The reply is framed by ':' and LF rather than STX/ETX, matching the register
                    // frame format.
                    int recvByte = ReadMessage(readMsg, (byte)':', BYTE_LF);
                    if (recvByte <= 0)
                    {
                        Log.E("ReadError", "ReadRegister");
                        return -1000000;
                    }
                    else
                    {
                        if (ParsingRegisterData(readMsg) == false)
                            return -1000000;
                    }
                }
                else
                {
                    return -1000000;
                }
            }

            return ErrorCodeEnum.ERR_NOERROR;
        }


        /// <summary>
        /// Returns false when the port is closed, when the write fails or when no reply arrives.
        /// Otherwise the result is the tested bit.
        /// </summary>
        private bool ReadAllRequestStatus(string strFunc, string strValue, string strReg)
        {
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "ReadAllRequestStatus");
                return false;
            }

            lock (LockThis)
            {
                byte[] writeMsg = CreateWriteRegisterMsg(strFunc, strValue, strReg);

                if (Write(writeMsg))
                {
                    byte[] readMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    int recvByte = ReadMessage(readMsg, (byte)':', BYTE_LF);
                    if (recvByte <= 0)
                    {
                        Log.E("ReadError", "ReadAllRequestStatus");
                        return false;
                    }
                    else
                    {
                        // strValue does double duty: "0003" is sent as the four value characters
                        // and is also parsed as decimal 3 to choose bit 3.
                        int nVal = Convert.ToInt32(strValue);
                        return ParsingAllRequestData(readMsg, nVal);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Writes iValue to register 0042 with function "06". For address 1 and value 1 the body is
        /// "010600420001"; its bytes sum to 0x4A, giving LRC "B6".
        /// </summary>
        public int SetControlMode(int iValue)  //냉각 시작 / 정지
        {
            if (IsSimul == true)
            {
                return ErrorCodeEnum.ERR_NOERROR;
            }

            string strFunc = "06";
            // X4 gives four uppercase hex digits, for example 2 becomes "0002"; values above
            // 0xFFFF would lengthen the 12-character body.
            string strValue = iValue.ToString("X4");
            string strReg = "0042";

            return WriteRegister(strFunc, strValue, strReg);
        }


        /// <summary>
        /// In simulation this reports false, meaning the bit is not set.
        /// </summary>
        public bool GetAllRequestStatus(string bitValue)
        {
            if (IsSimul == true)
            {
                return false;
            }

            string strFunc = "04";
            string strValue = bitValue;
            string strReg = "0042";

            return ReadAllRequestStatus(strFunc, strValue, strReg);
        }

        /// <summary>
        /// Returns the result of SetControlMode. The values written are 1 = run, 0 = stop, and
        /// RequestTest uses 2.
        /// </summary>
        public int SetRunStart(bool bStart)  //냉각 시작 / 정지
        {
            if (IsSimul == true)
            {
                return ErrorCodeEnum.ERR_NOERROR;
            }

            if (bStart == true)
            {
                return SetControlMode(1);  // 정상 가동
            }
            else
            {
                return SetControlMode(0);  // 가동 중지
            }
        }
        /// <summary>
        /// Sends value 2 to the same control register used by SetRunStart.
        /// </summary>
        public int RequestTest()  //냉각 자기진단
        {
            if (IsSimul == true)
            {
                return ErrorCodeEnum.ERR_NOERROR;
            }
            return SetControlMode(2);    // 자기진단
        }

        /// <summary>
        /// Channel.1 : "CH1", Channel.2 : "CH2"
        /// 예) "CH1"          
        /// </summary>
        /// <param name="Channel"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int SetTargetTemp(string Channel, double value)
        {
            if (IsSimul == true)
            {
                SimulTargetTemp = value;
                return ErrorCodeEnum.ERR_NOERROR;
            }

            string strReg = "";
            // The cast truncates toward zero: 23.49 becomes 234.9 and then 234, sent as 23.4.
            // value*10 must stay within 0..0xFFFF to give four hex digits.
            int iConv = (int)(value * 10);
            string strFunc = "06";
            string strValue = iConv.ToString("X4");

            // Only "CH1" and "CH2" select a register, mapping to 0040 and 0041 respectively.
            if (Channel == "CH1")
                strReg = "0040";

            if (Channel == "CH2")
                strReg = "0041";

            return WriteRegister(strFunc, strValue, strReg);
        }

        /// <summary>
        /// Success requires a reply whose function code characters (indexes 3..4) match the
        /// request's; any other reply gives -1000000.
        /// </summary>
        private int WriteRegister(string Func, string value, string Reg)
        {
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "WriteRegister");
                return -4000000;
            }

            lock (LockThis)
            {
                byte[] writeMsg = CreateWriteRegisterMsg(Func, value, Reg);

                if (Write(writeMsg))
                {
                    byte[] readMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    int recvByte = ReadMessage(readMsg, (byte)':', BYTE_LF);
                    if (recvByte <= 0)
                    {
                        Log.E("ReadError", "WriteRegister");
                        return -1000000;
                    }
                    // An exception reply carries the function code with 0x80 added.
                    if (readMsg[3] != writeMsg[3] || readMsg[4] != writeMsg[4])
                    {
                        return -1000000;
                    }
                }
                else
                {
                    return -1000000;
                }
            }

            return ErrorCodeEnum.ERR_NOERROR;
        }

        /// <summary>
        /// Sends the frame as a string and checks only that some reply arrives; its content is not
        /// inspected.
        /// </summary>
        private int WriteRegisterTest(string Func, string value, string Reg)
        {
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "WriteRegisterTest");
                return -4000000;
            }

            lock (LockThis)
            {
                string strMsg = CreateWriteRegisterMsgTest(Func, value, Reg);

                if (Write(strMsg))
                {
                    byte[] readMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    int recvByte = ReadMessage(readMsg, (byte)':', BYTE_LF);
                    if (recvByte <= 0)
                    {
                        Log.E("ReadError", "WriteRegisterTest");
                        return -1000000;
                    }
                }
            }

            return ErrorCodeEnum.ERR_NOERROR;
        }

        /// <summary>
        /// Succeeds only if the reply after the write parses as the twenty-field register block
        /// that ParsingRegisterData expects.
        /// </summary>
        private int WriteRequestRegister(string Func, string value, string Reg)
        {
            if (!IsPortOpen())
            {
                Log.E("Serial Port is NOT Open!", "WriteRequestRegister");
                return -4000000;
            }

            lock (LockThis)
            {
                byte[] writeMsg = CreateWriteRegisterMsg(Func, value, Reg);

                if (Write(writeMsg))
                {
                    byte[] readMsg = new byte[LENGTH_RESPONSE_REGISTER_MSG];
                    int recvByte = ReadMessage(readMsg, (byte)':', BYTE_LF);
                    if (recvByte <= 0)
                    {
                        Log.E("ReadError", "WriteRequestRegister");
                        return -1000000;
                    }
                    else
                    {
                        if (ParsingRegisterData(readMsg) == false)
                            return -1000000;
                    }
                }
            }

            return ErrorCodeEnum.ERR_NOERROR;
        }

        /// <summary>
        /// The same 17-byte layout as the read frame. Address + Func (the function code) + Reg
        /// (the register) + value must total 12 hex characters, so Reg and value must be 4
        /// characters each.
        /// </summary>
        private byte[] CreateWriteRegisterMsg(string Func, string value, string Reg)
        {
            string strMsg = _Config.SlaveAddress.ToString("X2") + Func + Reg + value;
            byte[] writeMsg = new byte[LENGTH_READ_REGISTER_MSG];
            byte[] msg = HexStringToByteArray(strMsg);
            byte[] cmdBytes = Encoding.Default.GetBytes(strMsg);
            byte[] LRCBytes = CalculateLRC(msg);

            writeMsg[0] = (byte)':';
            Array.Copy(cmdBytes, 0, writeMsg, 1, cmdBytes.Length);
            Array.Copy(LRCBytes, 0, writeMsg, 13, LRCBytes.Length);
            writeMsg[15] = (byte)'\r';
            writeMsg[16] = (byte)'\n';

            return writeMsg;
        }

        /// <summary>
        /// Builds the same 17 bytes as CreateWriteRegisterMsg and returns them decoded as a string
        /// for the string overload of Write.
        /// </summary>
        private string CreateWriteRegisterMsgTest(string Func, string value, string Reg)
        {
            string strMsg = _Config.SlaveAddress.ToString("X2") + Func + Reg + value;
            byte[] writeMsg = new byte[LENGTH_READ_REGISTER_MSG];
            byte[] msg = HexStringToByteArray(strMsg);
            byte[] cmdBytes = Encoding.Default.GetBytes(strMsg);
            byte[] LRCBytes = CalculateLRC(msg);

            writeMsg[0] = (byte)':';
            Array.Copy(cmdBytes, 0, writeMsg, 1, cmdBytes.Length);
            Array.Copy(LRCBytes, 0, writeMsg, 13, LRCBytes.Length);
            writeMsg[15] = (byte)'\r';
            writeMsg[16] = (byte)'\n';
            return Encoding.Default.GetString(writeMsg);
        }

        #endregion SMC 프로토콜 신규

        #region LRC를 수행하는 부분 (신규 Chiller)
        /// <summary>
        /// Sums the binary bytes, keeps the low byte and takes its two's complement: a sum of 0x49
        /// gives 0xB7. The result is returned as two uppercase ASCII hex characters, "B7".
        /// </summary>
        private byte[] CalculateLRC(byte[] bytes)
        {
            int sum = 0;
            foreach (byte b in bytes)
            {
                sum += b;
            }

            // + binds tighter than &, so this is (~low + 1) & 0xFF, with ~ applied after promotion
            // to int.
            byte lrc = (byte)(~((byte)(sum & 0xFF)) + 1 & 0xff);
            string str = lrc.ToString("X2");
            return new byte[] { (byte)str[0], (byte)str[1] };
        }

        /// <summary>
        /// Pairs of hex characters become bytes: "0104" gives {0x01, 0x04}. An odd length makes the
        /// last Substring throw, and a non-hex character makes Convert.ToByte throw.
        /// </summary>
        private byte[] HexStringToByteArray(String hex)
        {
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }
        #endregion LRC를 수행하는 부분 (신규 Chiller)
    }

    /// <summary>
    /// Holds one reading: target, internal, external and average temperatures, the two ranges, two
    /// alarm words and a status word.
    /// </summary>
    public class SmcChiller_HECRMonitoringItems : IMonitoringItems, ICloneable
    {
        public double TargetTemp { get; set; }
        public double InternalTemp { get; set; }
        public double ExternalTemp { get; set; }
        public double AverageTemp { get; set; }
        public double WarningRange { get; set; }
        public double ErrorRange { get; set; }
        public int AlamSt1 { get; set; }
        public int AlamSt2 { get; set; }
        public int Status { get; set; }

        /// <summary>
        /// Builds a new instance with each of the nine properties copied, so changes to the copy do
        /// not reach the original.
        /// </summary>
        public object Clone()
        {
            return new SmcChiller_HECRMonitoringItems
            {
                TargetTemp = this.TargetTemp,
                InternalTemp = this.InternalTemp,
                ExternalTemp = this.ExternalTemp,
                AverageTemp = this.AverageTemp,
                WarningRange = this.WarningRange,
                ErrorRange = this.ErrorRange,
                AlamSt1 = this.AlamSt1,
                AlamSt2 = this.AlamSt2,
                Status = this.Status
            };
        }
    }
}
