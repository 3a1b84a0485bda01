/*
 * Stands in for the serial chiller by storing each set value in a field and returning it from the
 * matching getter, with no port involved. Activation resets the fields to fixed start values and
 * deactivation does nothing, so set values last until the next activation. Every setter reports
 * success, the error code is always 0, and the current temperature is a random whole number.
 */
using Aurora.Api;
using System;

namespace AuroraChiller
{
    public class DongShinChillerMock : DongShinChillerBase
    {
        #region Types and constant declarations

        /***** Operation Code *****/
        public const string OP_GET = "01";

        public const int OP_GET_COOLING_STATUS = 1;
        public const int OP_GET_TARGET_TEMP = 2;
        public const int OP_GET_LOW_TEMP1 = 3;
        public const int OP_GET_LOW_TEMP2 = 4;
        public const int OP_GET_HIGH_TEMP1 = 5;
        public const int OP_GET_HIGH_TEMP2 = 6;
        public const int OP_GET_CURRENT_TEMP = 7;
        public const int OP_GET_ERROR = 8;

        public const string OP_SET_COOLING_STATUS = "11";
        public const string OP_SET_TARGET_TEMP = "12";
        public const string OP_SET_LOW_TEMP1 = "13";
        public const string OP_SET_LOW_TEMP2 = "14";
        public const string OP_SET_HIGH_TEMP1 = "15";
        public const string OP_SET_HIGH_TEMP2 = "16";

        public const byte BYTE_STX = 0x02;      // (STX-start of text)
        public const byte BYTE_CR = 0x0d;      // (CR-carriage return)
        public const byte BYTE_0 = 0x30;
        public const byte BYTE_1 = 0x31;
        public const byte BYTE_5 = 0x35;

        #endregion

        #region Private attributes

        /// <summary>
        /// Written only by the setters and by Init. No range or format check is applied here,
        /// whereas the serial driver refuses magnitudes of 100 or more.
        /// </summary>
        private bool coolingState;
        private double targetTemp;
        private double lowTemp1;
        private double lowTemp2;
        private double highTemp1;
        private double highTemp2;

        #endregion

        #region Constructor & destructor

        public DongShinChillerMock(string deviceId) : base(deviceId)
        {
        }

        #endregion

        #region Activate & deactivate routines

        /// <summary>
        /// Ignores the config; each activation overwrites any values set earlier.
        /// </summary>
        protected override int DoActivate(IDeviceConfig config)
        {
            return this.Init();
        }

        private int Init()
        {
            this.coolingState = true;
            // 200.0 is a start value the serial driver's setter could not send, since its
            // four-character field stops at 99.9.
            this.targetTemp = 200.0;
            this.lowTemp1 = 0.0;
            this.lowTemp2 = 0.0;
            this.highTemp1 = 0.0;
            this.highTemp2 = 0.0;

            return 0;
        }

        protected override int DoDeactivate()
        {
            return 0;
        }

        #endregion

        /***** Function definitions *****/
        #region Setting

        public override bool SetCooling(bool bOn)
        {
            this.coolingState = bOn;
            return true;
        }
        public override bool SetTargetTemp(double temp)
        {
            this.targetTemp = temp;
            return true;
        }
        public override bool SetLowTemp1(double temp)
        {
            this.lowTemp1 = temp;
            return true;
        }
        public override bool SetLowTemp2(double temp)
        {
            this.lowTemp2 = temp;
            return true;
        }
        public override bool SetHighTemp1(double temp)
        {
            this.highTemp1 = temp;
            return true;
        }
        public override bool SetHighTemp2(double temp)
        {
            this.highTemp2 = temp;
            return true;
        }

        #endregion

        #region Get methods

        public override int GetCoolingOnStatus()
        {
            // Converts the flag to 1 for on and 0 for off.
            return Convert.ToInt32(this.coolingState);
        }

        public override double GetTargetTemp()
        {
            return this.targetTemp;
        }

        public override double GetLowTemp1()
        {
            return this.lowTemp1;
        }

        public override double GetLowTemp2()
        {
            return this.lowTemp2;
        }

        public override double GetHighTemp1()
        {
            return this.highTemp1;
        }

        public override double GetHighTemp2()
        {
            return this.highTemp2;
        }

        public override double GetCurrentTemp()
        {
            // Next's upper bound is exclusive, so the result is a whole number from 100 to 199,
            // returned as a double. A new Random is created on each call.
            Random rand = new Random();
            return rand.Next(100, 200);
        }
        public override int GetError()
        {
            // Always reports 0.
            return 0;
        }

        #endregion
    }
}
