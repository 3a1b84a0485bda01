/*
 * Builds fixed-length ASCII frames for a serial chiller and exchanges them over the port methods
 * inherited through DongShinChillerBase. Each setter turns its value into a frame of STX, a
 * two-digit code, a marker byte, the payload and CR, then writes it without reading a reply. Each
 * getter writes a six-byte request carrying a one-digit item code and reads one reply framed by
 * STX and CR. It checks that the text is a plain decimal number and parses it, falling back to a
 * large negative sentinel. Activation must open the port first, every exchange is skipped while
 * the port is closed, and all port traffic runs under LockThis.
 */
using System;
using System.Text;

namespace AuroraChiller
{
    public class DongShinChiller : DongShinChillerBase
    {
        /***** Operation Code *****/
        public const string OP_GET = "01";

        /// <summary>
        /// Item codes for reads: GetValueString adds each one to BYTE_0, so 1 to 8 become the ASCII
        /// digits '1' to '8' in the request.
        /// </summary>
        public const int OP_GET_COOLING_STATUS = 1;
        public const int OP_GET_TARGET_TEMP = 2;
        public const int OP_GET_LOW_TEMP1 = 3;
        public const int OP_GET_LOW_TEMP2 = 4;
        public const int OP_GET_HIGH_TEMP1 = 5;
        public const int OP_GET_HIGH_TEMP2 = 6;
        public const int OP_GET_CURRENT_TEMP = 7;
        public const int OP_GET_ERROR = 8;

        /// <summary>
        /// Two-character command codes, sent as the two address bytes of a set frame. Only "11" is
        /// accepted by the bool SetValue, and only "12" to "16" pass the check in the double
        /// SetValue.
        /// </summary>
        public const string OP_SET_COOLING_STATUS = "11";
        public const string OP_SET_TARGET_TEMP = "12";
        public const string OP_SET_LOW_TEMP1 = "13";
        public const string OP_SET_LOW_TEMP2 = "14";
        public const string OP_SET_HIGH_TEMP1 = "15";
        public const string OP_SET_HIGH_TEMP2 = "16";

        public const byte BYTE_STX = 0x02;      // (STX-start of text)
        public const byte BYTE_CR = 0x0d;      // (CR-carriage return)
        /// <summary>
        /// ASCII '0', '1' and '5', used both as frame marker bytes and as on/off payload bytes.
        /// </summary>
        public const byte BYTE_0 = 0x30;
        public const byte BYTE_1 = 0x31;
        public const byte BYTE_5 = 0x35;

        /// <summary>
        /// Kept from the last DoActivate; only its ConnConfig is read, and only when the port is
        /// opened.
        /// </summary>
        private Config _Config;

        #region Constructor & destructor

        public DongShinChiller(string deviceId) : base(deviceId)
        {
        }

        #endregion

        #region Activate & deactivate routines

        /// <summary>
        /// Expects a DongShinChillerBase.Config whose ConnConfig is a SerialConnConfig. A port that
        /// is already open counts as success and is not reopened, so a changed config takes effect
        /// only after DoDeactivate has closed the port. A nonzero code from Open is passed back
        /// unchanged.
        /// </summary>
        protected override int DoActivate(Aurora.Api.IDeviceConfig config)
        {
            //config type: DongShinChillerBase.Config
            _Config = config as Config;

            //연결되어있으면
            if (this.IsPortOpen())
            {
                return 0;
            }
            //연결
            int ec = this.Open(_Config.ConnConfig as Aurora.Api.Devices.SerialConnConfig);
            if(ec != 0)
            {
                return ec;
            }
            else
            {
                return this.Init();
            }
        }

        /// <summary>
        /// Runs only after a successful Open; it sends nothing and reports 0.
        /// </summary>
        private int Init()
        {
            return 0;
        }

        protected override int DoDeactivate()
        {
            return this.Close();
        }

        #endregion

        /***** Function definitions *****/
        #region Setting

        public override bool SetCooling(bool bOn)
        {
            return SetValue(OP_SET_COOLING_STATUS, bOn);
        }
        public override bool SetTargetTemp(double temp)
        {
            return SetValue(OP_SET_TARGET_TEMP, temp);
        }
        public override bool SetLowTemp1(double temp)
        {
            return SetValue(OP_SET_LOW_TEMP1, temp);
        }

        public override bool SetLowTemp2(double temp)
        {
            return SetValue(OP_SET_LOW_TEMP2, temp);
        }

        public override bool SetHighTemp1(double temp)
        {
            return SetValue(OP_SET_HIGH_TEMP1, temp);
        }

        public override bool SetHighTemp2(double temp)
        {
            return SetValue(OP_SET_HIGH_TEMP2, temp);
        }

        private bool SetValue(string cmd, double value)
        {
            if (!this.IsPortOpen()) return false;

            // The lock keeps frames written by these methods from interleaving on the port when
            // several threads call in at once.
            lock (this.LockThis)
            {
                //cmd code is 11 ~ 16 
                byte[] bCmd = System.Text.Encoding.Default.GetBytes(cmd);
                // Accepts only "12" to "16". The cooling code "11" fails here because its second
                // byte is '1'.
                if (bCmd[0] != BYTE_1 || bCmd[1] < '2' || '6' < bCmd[1]) return false;

                // The magnitude is written as "00.0" and the sign goes in its own byte. For
                // example, -5.25 gives "05.3" with '-'. At 100 or more the text grows to five
                // characters, which the four-character field can't hold, so the set is refused.
                byte[] data = System.Text.Encoding.Default.GetBytes(String.Format("{0:00.0}", Math.Abs(value)));
                if (data.Length != 4) return false;

                // Example: SetTargetTemp(25) writes STX '1' '2' '5' '+' '2' '5' '.' '0' CR, ten
                // bytes in all.
                byte[] command = new byte[10];
                //00. STX
                command[0] = BYTE_STX;
                //01. Address (0x31, 0x31)
                command[1] = bCmd[0];
                command[2] = bCmd[1];
                //04. 0x35
                command[3] = BYTE_5;
                //05. code value + / -
                command[4] = (value < 0) ? Convert.ToByte('-') : Convert.ToByte('+');
                //06. 온도
                command[5] = data[0];
                command[6] = data[1];
                command[7] = data[2];
                command[8] = data[3];
                //09. CR(carriage return)
                command[9] = BYTE_CR;

                // The result only says whether Write succeeded; no acknowledgement is read back.
                return this.Write(command, 0);
            }
        }

        /// <summary>
        /// The overload chosen by SetCooling. Its frame is STX '1' '1' '1', then '1' for on or '0'
        /// for off, then CR: six bytes.
        /// </summary>
        private bool SetValue(string cmd, bool value)
        {
            if (!this.IsPortOpen()) return false;

            lock (this.LockThis)
            {
                //cmd code is 11~16 
                if (cmd != OP_SET_COOLING_STATUS) return false;

                byte[] command = new byte[6];
                byte[] bCmd = System.Text.Encoding.Default.GetBytes(cmd);
                //00. nSTX
                command[0] = BYTE_STX;
                //01. Address
                command[1] = bCmd[0];
                command[2] = bCmd[1];
                //04. 0x31
                command[3] = BYTE_1;
                //05. 냉각기 가동 여부 (가동:0x31 / 정지:0x30)
                command[4] = value == true ? BYTE_1 : BYTE_0;
                //06. CR(carriage return)
                command[5] = BYTE_CR;

                return this.Write(command, 0);
            }
        }

        #endregion

        #region Get methods

        public override int GetCoolingOnStatus()
        {
            return GetValueInt(OP_GET, OP_GET_COOLING_STATUS);
        }

        public override double GetTargetTemp()
        {
            return GetValueDouble(OP_GET, OP_GET_TARGET_TEMP);
        }

        public override double GetLowTemp1()
        {
            return GetValueDouble(OP_GET, OP_GET_LOW_TEMP1);
        }

        public override double GetLowTemp2()
        {
            return GetValueDouble(OP_GET, OP_GET_LOW_TEMP2);
        }

        public override double GetHighTemp1()
        {
            return GetValueDouble(OP_GET, OP_GET_HIGH_TEMP1);
        }

        public override double GetHighTemp2()
        {
            return GetValueDouble(OP_GET, OP_GET_HIGH_TEMP2);
        }

        public override double GetCurrentTemp()
        {
            return GetValueDouble(OP_GET, OP_GET_CURRENT_TEMP);
        }

        public override int GetError()
        {
            return GetValueInt(OP_GET, OP_GET_ERROR);
        }

        #endregion

        #region Get sub methods

        /// <summary>
        /// Returns -1000000 when the port is closed, no reply came or the reply is not a plain
        /// number. A genuine reading of that value can't be told apart from a failure.
        /// </summary>
        private int GetValueInt(string cmd, int code)
        {
            string strValue = GetValueString(cmd, code);
            if (CheckNumberString(strValue))
            {
                return Convert.ToInt32(strValue);
            }
            else
            {
                return -1000000;
            }
        }
        private double GetValueDouble(string cmd, int code)
        {
            string strValue = GetValueString(cmd, code);
            if (CheckNumberString(strValue))
            {
                return Convert.ToDouble(strValue);
            }
            else
            {
                return -1e+06;
            }
        }

        /// <summary>
        /// Sends the 6-byte read frame "01", '1', BYTE_0+code inside the lock and returns the text
        /// of the reply STX value CR, empty when none came. For example, code 7 makes the digit '7'.
        /// </summary>
        private string GetValueString(string cmd, int value)
        {
            // A closed port, or a code other than OP_GET, gives an empty string without touching
            // the port.
            if (!this.IsPortOpen()) return string.Empty;

            lock (this.LockThis)
            {
                //cmd code is 01
                if (cmd != OP_GET) return string.Empty;

                byte[] command = new byte[6];
                byte[] bCmd = System.Text.Encoding.Default.GetBytes(cmd);
                //00. nSTX
                command[0] = BYTE_STX;
                //01. Address
                command[1] = bCmd[0];
                command[2] = bCmd[1];
                //04. 0x31
                command[3] = BYTE_1;
                //05. get code
                command[4] = (byte)(BYTE_0 + value);
                //06. CR(carriage return)
                command[5] = BYTE_CR;

                if (this.Write(command, 0))
                {
                    byte[] response = new byte[16];
                    if (this.ReadMessage(response, BYTE_STX, BYTE_CR) > 0)
                    {
                        // Skips the first byte, the STX the read was framed on, and decodes
                        // everything up to the first CR. For example, STX '2' '5' '.' '0' CR
                        // yields "25.0".
                        return Encoding.Default.GetString(response, 1, Array.IndexOf(response, BYTE_CR) - 1);
                    }
                }
                return string.Empty;
            }

        }

        /// <summary>
        /// Accepts an optional sign, digits and at most one '.', which may be neither before the
        /// first digit nor last. For "+25.0": the sign is skipped, '2' and '5' raise cnt to 2, the
        /// '.' is allowed because cnt is nonzero and no dot was seen yet, and '0' ends the string,
        /// so the result is true. "5." fails at the trailing dot, and ".5" fails because cnt is
        /// still 0.
        /// </summary>
        private bool CheckNumberString(string str)
        {
            if (str == string.Empty) return false;

            byte[] bStr = Encoding.Default.GetBytes(str);

            int i = 0, dotCnt = 0, cnt = 0;

            //sign
            if (bStr[i] == '-' || bStr[i] == '+') ++i;

            //0.**
            if (bStr[i] == '0')
            {
                // A bare "0" is accepted at once.
                if (bStr.Length == 1) return true;
                ++i;
                // After a leading 0 the next character must be a digit or '.'. Either way it is
                // skipped and counted, so a '.' after a padded "05" is not taken as the first.
                if (bStr[i] != '.' && IsDigit(bStr[i]) == false) return false;
                ++i;
                ++cnt;
            }

            while (i < bStr.Length)
            {

                if (IsDigit(bStr[i]) == false)
                {
                    //.이 아니거나 .이 처음이거나 .이 2개 이상이면
                    if (bStr[i] != '.' ||
                        (bStr[i] == '.' && cnt == 0) ||
                        (bStr[i] == '.' && dotCnt > 0))
                    {
                        return false;
                    }
                    ++i;
                    //마지막이 .이면
                    if (i >= bStr.Length) return false;

                    ++dotCnt;
                }
                else
                {
                    ++i;
                }

                ++cnt;
            }
            return true;
        }
        /// <summary>
        /// Compares against the ASCII range '0' to '9' only.
        /// </summary>
        private bool IsDigit(byte b)
        {
            return ('0' <= b && b <= '9');
        }

        #endregion
    }
}
