/*
 * Holds one polled reading of an HRS-model chiller: its set and current temperature, warning and
 * error ranges, three alarm words and two status words.
 */
using System;

namespace AuroraChiller
{

    public class SmcChiller_HRSMonitoringItems : IMonitoringItems, ICloneable
    {
        public double TargetTemp { get; set; }
        public double CurrentTemp { get; set; }

        public double WarningRange { get; set; }
        public double ErrorRange { get; set; }

        public int AlamSt1 { get; set; }
        public int AlamSt2 { get; set; }
        public int AlamSt3 { get; set; }

        public int Status1 { get; set; }
        public int Status2 { get; set; }

        /// <summary>
        /// Copies every property into a new instance; all are value types, so the copy shares
        /// nothing with the source.
        /// </summary>
        public object Clone()
        {
            return new SmcChiller_HRSMonitoringItems
            {
                TargetTemp = this.TargetTemp,
                CurrentTemp = this.CurrentTemp,
                WarningRange = this.WarningRange,
                ErrorRange = this.ErrorRange,
                AlamSt1 = this.AlamSt1,
                AlamSt2 = this.AlamSt2,
                AlamSt3 = this.AlamSt3,
                Status1 = this.Status1,
                Status2 = this.Status2
            };
        }
    }
}
