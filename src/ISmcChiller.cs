/*
 * Declares the enums used by the SMC chiller code and the ISmcChiller contract for a chiller
 * driver with channels and monitoring items. The three alarm enums name positions 0 to 15, and
 * eTemperatureStatus is the input that the SMC color converter maps to brushes.
 */
using System.IO.Ports;
using Aurora.Api;

namespace AuroraChiller
{
    /// <summary>
    /// Values are 0, 1 and 2 in declaration order.
    /// </summary>
    public enum eChillerType : int
    {
        HRL = 0,
        HECR,
        HRS,
    }

    /// <summary>
    /// Values run from 0 to 15 in declaration order, with CNT at 16 as the count. The same holds
    /// for the two alarm enums that follow.
    /// </summary>
    public enum eAlarmStatus1_Bit : int
    {
        LOW_LEVEL_TANK = 0,
        OVER_TEMP1,
        OVER_TEMP2,
        OVER_TEMP3,
        OVER_TEMP4,
        ERR_PRESSURE1,
        ERR_PUMP,
        ERR_PRESSURE2,
        ERR_PRESSURE3,
        ERR_COMPRESSOR1,
        ERR_COMPRESSOR2,
        OVER_TEMP5,
        ERR_COMPRESSOR3,
        ERR_UNUSED1,
        ERR_PRESSURE4,
        ERR_PRESSURE5,
        CNT,
    };

    public enum eAlarmStatus2_Bit : int
    {
        ERR_PRESSURE = 0,
        OVERLOAD,
        ERR_COMM,
        ERR_MEM,
        ERR_DC,
        ERR_SENSOR_TEMP1,
        ERR_SENSOR_TEMP2,
        ERR_SENSOR_COMPRESS1,
        ERR_SENSOR_PRESSURE1,
        ERR_SENSOR_PRESSURE2,
        ERR_SENSOR_COMPRESS2,
        MAINTENANCE_PUMP,
        MAINTENANCE_MOTOR,
        MAINTENANCE_COMPRESS,
        ERR_SIGNAL1,
        ERR_SIGNAL2,
        CNT
    };

    public enum eAlarmStatus3_Bit : int
    {
        WATER_LEAKAGE = 0,
        ERR_ELECTRIC1,
        ERR_ELECTRIC2,
        ERR_ELECTRIC3,
        UNSUED1,
        UNSUED2,
        UNSUED3,
        UNSUED4,
        UNSUED5,
        UNSUED6,
        UNSUED7,
        UNSUED8,
        UNSUED9,
        UNSUED10,
        UNSUED11,
        UNSUED12,
        CNT
    };

    /// <summary>
    /// NoError is -1 and the other members run from 0 to 9, so a zero here means MemoryError, not
    /// success.
    /// </summary>
    public enum ChillerErrorCode
    {
        NoError = -1,
        MemoryError = 0,
        OutOfSetRange = 1,
        SettingNotAllowd = 2,
        AbnormalCode = 3,
        FormatError = 4,
        BccError = 5,
        OverrunError = 6,
        FlemingError = 7,
        ParityError = 8,
        Unknown = 9
    };

    /// <summary>
    /// Ordered from the low error through OK at 2 up to the high error;
    /// ChillerConverter_TemperatureStatusColor turns these into colors.
    /// </summary>
    public enum eTemperatureStatus : int
    {
        ERROR_LOW = 0,
        WARNING_LOW,
        OK,
        WARNING_HIGH,
        ERROR_HIGH
    };
    /// <summary>
    /// Ten of the thirteen members return an int, and the three temperature readers hand their
    /// value back through an out parameter. A channel is given as a string in one setter and as an
    /// int in the readers.
    /// </summary>
    public interface ISmcChiller
    {
        int Open(SmcChillerConfig Config);
        int PortClose();
        int SetTargetTemp(double value);
        int SetTargetTemp(string channel, double value);
        int GetTargetTemp(out double temperature);
        int GetTargetTemp(int Channel, out double temperature);
        int GetCurrentTemp( int Channel, out double temperature);
        int SetControlMode(int Value);
        int SetRunStart(bool bStart);
        int UpdateMonitoringItems();
        bool GetChillerRunningFlag();
        bool GetConnected();
        IMonitoringItems GetMonitoringItems();
    }
}
