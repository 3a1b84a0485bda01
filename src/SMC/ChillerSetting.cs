/*
 * Holds chiller maintenance limits plus one record per device of when its coolant and main body
 * were last changed. ChillerSetting creates those records up front, indexed by device number.
 */
using Aurora.Api;
using System;

namespace AuroraChiller.SMC
{
    public class ChillerValues
    {
        /// <summary>
        /// Both dates default to the moment each record is constructed.
        /// </summary>
        [PropertyTools.DataAnnotations.Category("ChillerCollant")]
        public DateTime CHILLER_LAST_COOLANT_CHANGED { get; set; } = DateTime.Now;
        public DateTime CHILLER_MAIN_BODY_CHANGED { get; set; } = DateTime.Now;
    }
    public class ChillerSetting :ISettingItem
    {
        [PropertyTools.DataAnnotations.Category("Chiller")]
        public int WATER_LEVEL_1 { get; set; }
        public int WATER_LEVEL_2 { get; set; }
        public int WATER_LEVEL_MAX { get; set; }

        public int WATER_TIME_1 { get; set; }
        public int WATER_TIME_2 { get; set; }
        public int WATER_TIME_MAX { get; set; }

        public int CHILLER_TIME_1 { get; set; }
        public int CHILLER_TIME_2{ get; set; }
        public int CHILLER_TIME_MAX { get; set; }

        public ChillerValues[] CurrentValues { get; set; }

        /// <summary>
        /// Allocates and fills every slot, so looking up a valid device number never returns null.
        /// A count of 0 gives an empty array.
        /// </summary>
        public ChillerSetting(int deviceCount)
        {
            this.CurrentValues = new ChillerValues[deviceCount];
            for(int i=0; i< deviceCount; i++)
            {
                this.CurrentValues[i] = new ChillerValues();
            }
        }
        public ChillerValues GetChillerCurrentValue(int deviceNo)
        {
            // deviceNo must lie between 0 and deviceCount-1, or the array access throws.
            return this.CurrentValues[deviceNo];
        }
    }
}
