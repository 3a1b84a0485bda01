using System;
using System.CodeDom;
using System.Collections.Generic;
using PropertyTools.DataAnnotations;

using System.IO.Ports;

using Aurora.Api;
using Aurora.Api.Devices;
using Aurora.Api.Utils;
namespace AuroraChiller
{
    /// <summary>
    /// Settings for one chiller. Defaults are 9600 baud, 8 data bits, no parity, two stop bits,
    /// slave 1.
    /// </summary>
    public class SmcChillerConfig : IDeviceConfig
    {
        #region Property
        /// List of port settings. Very much like the regular port settings dialog in Windows
        public IConnConfig ConnConfig { get; set; }



        /// <summary>
        /// target Temperature in celsius
        /// </summary>
        [Category("Alarm")]
        public double TargetTemp { get; set; } = 20D;

        /// <summary>
        /// WarningRange range in celsius
        /// </summary>
        public double WarningRange { get; set; } = 5D;

        /// <summary>
        /// ErrorRange range in celsius
        /// </summary>
        public double ErrorRange { get; set; } = 10D;

        /// <summary>
        /// SlaveAdress
        /// </summary>
        [Category("Communication")]
        public int SlaveAddress { get; set; } = 1;

        /// <summary>
        /// ErrorCheck를 쓸꺼냐
        /// </summary>
        public bool BccEnable { get; set; } = true;
        #endregion

        //쿨러 타입 선택
        [Category("Chiller Type")]
        [SelectorStyle(SelectorStyle.ComboBox)]
        public eChillerType Type
        {
            get;
            set;
        }
        #region Constructor
        public SmcChillerConfig()
        {
            ConnConfig = new SerialConnConfig()
            {
                 BaudRate = 9600, Parity = Parity.None, StopBits = StopBits.Two, DataBits = 8
            };
        }
        #endregion
    }
}
