/*
 * Holds one snapshot of HRL chiller readings as settable properties: the target and current
 * temperature for two channels, warning and error ranges, a temperature status, four alarm words
 * and a status word. Clone gives callers a separate copy of that snapshot.
 */
using System;
using System.IO.Ports;
using Aurora;
using Aurora.Api;

namespace AuroraChiller
{
    public class SmcChiller_HRLMonitoringItems: IMonitoringItems, ICloneable
    {
        /// <summary>
        /// Model : HRL
        /// </summary>
        public double TargetTempCH1 { get; set; }
        public double CurrentTempCH1 { get; set; }
        public double TargetTempCH2 { get; set; }
        public double CurrentTempCH2 { get; set; }


        public double WarningRange { get; set; }
        public double ErrorRange { get; set; }
        public eTemperatureStatus TempStatus { get; set; }

        public int AlamSt1 { get; set; }
        public int AlamSt2 { get; set; }
        public int AlamSt3 { get; set; }
        public int AlamSt4 { get; set; }
        public int Status { get; set; }

        /// <summary>
        /// Copies all twelve properties by assignment into a new instance, so the doubles and ints
        /// in the copy do not follow later changes to this object.
        /// </summary>
        public object Clone()
        {
            return new SmcChiller_HRLMonitoringItems()
            {
                TargetTempCH1 = this.TargetTempCH1,
                CurrentTempCH1 = this.CurrentTempCH1,
                TargetTempCH2 = this.TargetTempCH2,
                CurrentTempCH2 = this.CurrentTempCH2,
                WarningRange = this.WarningRange,
                ErrorRange = this.ErrorRange,
                TempStatus = this.TempStatus,
                AlamSt1 = this.AlamSt1,
                AlamSt2 = this.AlamSt2,
                AlamSt3 = this.AlamSt3,
                AlamSt4 = this.AlamSt4,
                Status = this.Status
            };
        }
    }
}
