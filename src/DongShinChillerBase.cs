/*
 * Declares the chiller operations that both the serial driver and the in-memory mock implement,
 * along with the configuration passed to their activation. Setters report success as a bool;
 * getters return an int or a double reading.
 */
using Aurora.Api;
using Aurora.Api.Devices;
using System.IO.Ports;

namespace AuroraChiller
{
    public abstract class DongShinChillerBase : SerialPortDevice
    {
        #region Functions

        /***** Setting *****/
        public abstract bool SetCooling(bool bOn);
        public abstract bool SetTargetTemp(double temp);
        public abstract bool SetLowTemp1(double temp);
        public abstract bool SetLowTemp2(double temp);
        public abstract bool SetHighTemp1(double temp);
        public abstract bool SetHighTemp2(double temp);

        /***** Get methods *****/
        public abstract int GetCoolingOnStatus();
        public abstract double GetTargetTemp();
        public abstract double GetLowTemp1();
        public abstract double GetLowTemp2();
        public abstract double GetHighTemp1();
        public abstract double GetHighTemp2();
        public abstract double GetCurrentTemp();
        public abstract int GetError();

        #endregion

        public DongShinChillerBase(string deviceId) : base(deviceId) { }

        /// <summary>
        /// Device configuration whose constructor fills ConnConfig with serial defaults: 19200
        /// baud, 8 data bits, no parity and one stop bit. Other SerialConnConfig fields keep their
        /// own defaults. DongShinChiller casts ConnConfig back to SerialConnConfig when it opens
        /// the port.
        /// </summary>
        public class Config : IDeviceConfig
        {
            /***** Common data *****/
            #region Common data

            public IConnConfig ConnConfig { get; set; }

            #endregion

            #region Public methods

            public Config()
            {
                //default 설정
                this.ConnConfig = new Aurora.Api.Devices.SerialConnConfig()
                {
                    BaudRate = 19200,
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    DataBits = 8,
                };
            }

            /// <summary>
            /// Same as new Config(); each call returns a fresh instance.
            /// </summary>
            public static Config CreateDefault()
            {
                return new Config();
            }

            #endregion
        }
    }
}
