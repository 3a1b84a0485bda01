/*
 * Shows one chiller device in a WPF view and keeps it up to date. Once a second it polls the
 * device, splits the device's status word and three alarm words into separate bindable flags, and
 * sends user commands back to the device. The constructor finds the chiller in the device manager
 * by id, wires the commands, and starts a DispatcherTimer whose Tick handler, OnMonitoring,
 * refreshes the device's monitoring items and copies them into the properties. CurrentChannel is
 * state shared by three methods: OnMonitoring reads it to pick which channel's temperatures to
 * show, ChillerChangeTemp reads it to address the target-temperature write, and ChannelChanged
 * replaces it. VisibleChanged pauses and resumes polling as the view passes false or true.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Threading;
using Aurora;
using Aurora.View;
using Aurora.Api.Manager;


namespace AuroraChiller
{
    /// <summary>
    /// Bindable state of one chiller. Each property keeps a backing field and assigns it through
    /// the base class SetProperty with its own name. All the flag properties are written only by
    /// OnMonitoring. ChillerSetTemp is the one value the view supplies before the
    /// change-temperature command runs.
    /// </summary>
    public class UCSmcChiller_HRLDeviceViewModel : NotifyPropertyChangedBase
    {
        #region Internal

        eTemperatureStatus _TemperatureStatus;
        /// <summary>
        /// Copied from the monitoring items' TempStatus on each tick that reaches the device.
        /// Unlike CurrentTemp and SettingTemp, it does not depend on the selected channel.
        /// </summary>
        public eTemperatureStatus TemperatureStatus
        {
            get
            {
                return _TemperatureStatus;
            }
            set
            {
                SetProperty(ref _TemperatureStatus, value, nameof(TemperatureStatus));
            }
        }

        double _CurrentTemp = 0;
        /// <summary>
        /// Measured temperature of the selected channel. OnMonitoring writes the CH1 or CH2 reading
        /// according to CurrentChannel. For any other channel string, including null, it keeps its
        /// previous value.
        /// </summary>
        public double CurrentTemp
        {
            get
            {
                return _CurrentTemp;
            }
            set
            {
                SetProperty(ref _CurrentTemp, value, nameof(CurrentTemp));
            }
        }

        double _SettingTemp = 0;
        /// <summary>
        /// Target temperature as reported back by the device for the selected channel, refreshed
        /// each tick. It is separate from ChillerSetTemp, which only holds what the view wants to
        /// send, so the two can differ until a write takes effect on the device.
        /// </summary>
        public double SettingTemp
        {
            get
            {
                return _SettingTemp;
            }
            set
            {
                SetProperty(ref _SettingTemp, value, nameof(SettingTemp));
            }
        }

        int _Status;
        public int Status
        {
            get => _Status;
            set { SetProperty(ref _Status, value, nameof(Status)); }
        }


        double _ChillerSetTemp = 0;
        /// <summary>
        /// Value that ChillerChangeTemp sends to the current channel. ChannelChanged resets it to
        /// 0, so if the command runs right after a channel switch without a new entry, it sends 0
        /// to the newly selected channel.
        /// </summary>
        public double ChillerSetTemp
        {
            get
            {
                return _ChillerSetTemp;
            }
            set
            {
                SetProperty(ref _ChillerSetTemp, value, nameof(ChillerSetTemp));
            }
        }

        bool _IsChillerStatusRun;
        /// <summary>
        /// Set from bit 0x0001 of the monitoring Status word. The constructor sets it to false, and
        /// it changes only when a later tick reads the device. ChillerOn and ChillerOff do not set
        /// it themselves.
        /// </summary>
        public bool IsChillerStatusRun
        {
            get => _IsChillerStatusRun;
            set
            {
                SetProperty(ref _IsChillerStatusRun, value, nameof(IsChillerStatusRun));
            }
        }

        bool _IsChillerStatusHeavyAlarm;
        /// <summary>
        /// Set from bit 0x0002 of the monitoring Status word on each polled tick.
        /// </summary>
        public bool IsChillerStatusHeavyAlarm
        {
            get => _IsChillerStatusHeavyAlarm;
            set
            {
                SetProperty(ref _IsChillerStatusHeavyAlarm, value, nameof(IsChillerStatusHeavyAlarm));
            }
        }

        bool _IsChillerStatusLightAlarm;
        /// <summary>
        /// Set from bit 0x0004 of the monitoring Status word on each polled tick.
        /// </summary>
        public bool IsChillerStatusLightAlarm
        {
            get => _IsChillerStatusLightAlarm;
            set
            {
                SetProperty(ref _IsChillerStatusLightAlarm, value, nameof(IsChillerStatusLightAlarm));
            }
        }

        bool _IsChillerStatusTempReadyCH1;
        /// <summary>
        /// Set from bit 0x0010 of the monitoring Status word. Bit 0x0008 lies between this bit and
        /// the alarm bits and is not mapped to any property.
        /// </summary>
        public bool IsChillerStatusTempReadyCH1
        {
            get => _IsChillerStatusTempReadyCH1;
            set
            {
                SetProperty(ref _IsChillerStatusTempReadyCH1, value, nameof(IsChillerStatusTempReadyCH1));
            }
        }

        bool _IsChillerStatusTempReadyCH2;
        /// <summary>
        /// Set from bit 0x0020 of the monitoring Status word on each polled tick.
        /// </summary>
        public bool IsChillerStatusTempReadyCH2
        {
            get => _IsChillerStatusTempReadyCH2;
            set
            {
                SetProperty(ref _IsChillerStatusTempReadyCH2, value, nameof(IsChillerStatusTempReadyCH2));
            }
        }

        bool _IsChillerErrorLevelInTankErrorCH1;
        /// <summary>
        /// AlamSt1 bits 0x0001 to 0x0008 feed the four tank-level flags in declaration order. The
        /// CH1 pair takes 0x0001 and 0x0002, and the CH2 pair takes 0x0004 and 0x0008.
        /// </summary>
        public bool IsChillerErrorLevelInTankErrorCH1
        {
            get => _IsChillerErrorLevelInTankErrorCH1;
            set
            {
                SetProperty(ref _IsChillerErrorLevelInTankErrorCH1, value, nameof(IsChillerErrorLevelInTankErrorCH1));
            }
        }

        bool _IsChillerErrorLevelInTankCH1;
        public bool IsChillerErrorLevelInTankCH1
        {
            get => _IsChillerErrorLevelInTankCH1;
            set
            {
                SetProperty(ref _IsChillerErrorLevelInTankCH1, value, nameof(IsChillerErrorLevelInTankCH1));
            }
        }

        bool _IsChillerErrorLevelInTankErrorCH2;
        public bool IsChillerErrorLevelInTankErrorCH2
        {
            get => _IsChillerErrorLevelInTankErrorCH2;
            set
            {
                SetProperty(ref _IsChillerErrorLevelInTankErrorCH2, value, nameof(IsChillerErrorLevelInTankErrorCH2));
            }
        }

        bool _IsChillerErrorLevelInTankCH2;
        public bool IsChillerErrorLevelInTankCH2
        {
            get => _IsChillerErrorLevelInTankCH2;
            set
            {
                SetProperty(ref _IsChillerErrorLevelInTankCH2, value, nameof(IsChillerErrorLevelInTankCH2));
            }
        }

        bool _IsChillerErrorFanError;
        /// <summary>
        /// Set from AlamSt1 bit 0x0020. The next flag, IsChillerErrorFanErrorInUnit, takes 0x0040.
        /// </summary>
        public bool IsChillerErrorFanError
        {
            get => _IsChillerErrorFanError;
            set
            {
                SetProperty(ref _IsChillerErrorFanError, value, nameof(IsChillerErrorFanError));
            }
        }

        bool _IsChillerErrorFanErrorInUnit;
        public bool IsChillerErrorFanErrorInUnit
        {
            get => _IsChillerErrorFanErrorInUnit;
            set
            {
                SetProperty(ref _IsChillerErrorFanErrorInUnit, value, nameof(IsChillerErrorFanErrorInUnit));
            }
        }

        bool _IsChillerErrorHighCirculatingFluidTempErrorCH1;
        /// <summary>
        /// The four CH1 circulating-fluid temperature flags take AlamSt1 bits 0x0100, 0x0200,
        /// 0x0400 and 0x0800, in declaration order.
        /// </summary>
        public bool IsChillerErrorHighCirculatingFluidTempErrorCH1
        {
            get => _IsChillerErrorHighCirculatingFluidTempErrorCH1;
            set
            {
                SetProperty(ref _IsChillerErrorHighCirculatingFluidTempErrorCH1, value, nameof(IsChillerErrorHighCirculatingFluidTempErrorCH1));
            }
        }

        bool _IsChillerErrorHighCirculatingFluidTempCH1;
        public bool IsChillerErrorHighCirculatingFluidTempCH1
        {
            get => _IsChillerErrorHighCirculatingFluidTempCH1;
            set
            {
                SetProperty(ref _IsChillerErrorHighCirculatingFluidTempCH1, value, nameof(IsChillerErrorHighCirculatingFluidTempCH1));
            }
        }

        bool _IsChillerErrorLowCirculatingFluidTempCH1;
        public bool IsChillerErrorLowCirculatingFluidTempCH1
        {
            get => _IsChillerErrorLowCirculatingFluidTempCH1;
            set
            {
                SetProperty(ref _IsChillerErrorLowCirculatingFluidTempCH1, value, nameof(IsChillerErrorLowCirculatingFluidTempCH1));
            }
        }

        bool _IsChillerErrorTempReadyAlarmCH1;
        public bool IsChillerErrorTempReadyAlarmCH1
        {
            get => _IsChillerErrorTempReadyAlarmCH1;
            set
            {
                SetProperty(ref _IsChillerErrorTempReadyAlarmCH1, value, nameof(IsChillerErrorTempReadyAlarmCH1));
            }
        }

        bool _IsChillerErrorHighCirculatingFluidTempErrorCH2;
        /// <summary>
        /// The four CH2 circulating-fluid temperature flags take the top AlamSt1 bits, 0x1000
        /// through 0x8000, in declaration order.
        /// </summary>
        public bool IsChillerErrorHighCirculatingFluidTempErrorCH2
        {
            get => _IsChillerErrorHighCirculatingFluidTempErrorCH2;
            set
            {
                SetProperty(ref _IsChillerErrorHighCirculatingFluidTempErrorCH2, value, nameof(IsChillerErrorHighCirculatingFluidTempErrorCH2));
            }
        }

        bool _IsChillerErrorHighCirculatingFluidTempCH2;
        public bool IsChillerErrorHighCirculatingFluidTempCH2
        {
            get => _IsChillerErrorHighCirculatingFluidTempCH2;
            set
            {
                SetProperty(ref _IsChillerErrorHighCirculatingFluidTempCH2, value, nameof(IsChillerErrorHighCirculatingFluidTempCH2));
            }
        }

        bool _IsChillerErrorLowCirculatingFluidTempCH2;
        public bool IsChillerErrorLowCirculatingFluidTempCH2
        {
            get => _IsChillerErrorLowCirculatingFluidTempCH2;
            set
            {
                SetProperty(ref _IsChillerErrorLowCirculatingFluidTempCH2, value, nameof(IsChillerErrorLowCirculatingFluidTempCH2));
            }
        }

        bool _IsChillerErrorTempReadyAlarmCH2;
        public bool IsChillerErrorTempReadyAlarmCH2
        {
            get => _IsChillerErrorTempReadyAlarmCH2;
            set
            {
                SetProperty(ref _IsChillerErrorTempReadyAlarmCH2, value, nameof(IsChillerErrorTempReadyAlarmCH2));
            }
        }

        bool _IsChillerErrorHeatExchangerHighTemperatureErrorCH1;
        /// <summary>
        /// The AlamSt2 word begins here. Bit 0x0001 feeds this flag, and the discharge-pressure and
        /// flow-sensor flags below take 0x0002 through 0x0200 in declaration order.
        /// </summary>
        public bool IsChillerErrorHeatExchangerHighTemperatureErrorCH1
        {
            get => _IsChillerErrorHeatExchangerHighTemperatureErrorCH1;
            set
            {
                SetProperty(ref _IsChillerErrorHeatExchangerHighTemperatureErrorCH1, value, nameof(IsChillerErrorHeatExchangerHighTemperatureErrorCH1));
            }
        }

        bool _IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH1;
        public bool IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH1
        {
            get => _IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH1;
            set
            {
                SetProperty(ref _IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH1, value, nameof(IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH1));
            }
        }

        bool _IsChillerErrorHighCirculatingFluidDischargePressureRiseCH1;
        public bool IsChillerErrorHighCirculatingFluidDischargePressureRiseCH1
        {
            get => _IsChillerErrorHighCirculatingFluidDischargePressureRiseCH1;
            set
            {
                SetProperty(ref _IsChillerErrorHighCirculatingFluidDischargePressureRiseCH1, value, nameof(IsChillerErrorHighCirculatingFluidDischargePressureRiseCH1));
            }
        }

        bool _IsChillerErrorLowCirculatingFluidDischargePressureRiseCH1;
        public bool IsChillerErrorLowCirculatingFluidDischargePressureRiseCH1
        {
            get => _IsChillerErrorLowCirculatingFluidDischargePressureRiseCH1;
            set
            {
                SetProperty(ref _IsChillerErrorLowCirculatingFluidDischargePressureRiseCH1, value, nameof(IsChillerErrorLowCirculatingFluidDischargePressureRiseCH1));
            }
        }

        bool _IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH2;
        public bool IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH2
        {
            get => _IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH2;
            set
            {
                SetProperty(ref _IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH2, value, nameof(IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH2));
            }
        }

        bool _IsChillerErrorHighCirculatingFluidDischargePressureRiseErrorCH2;
        public bool IsChillerErrorHighCirculatingFluidDischargePressureRiseErrorCH2
        {
            get => _IsChillerErrorHighCirculatingFluidDischargePressureRiseErrorCH2;
            set
            {
                SetProperty(ref _IsChillerErrorHighCirculatingFluidDischargePressureRiseErrorCH2, value, nameof(IsChillerErrorHighCirculatingFluidDischargePressureRiseErrorCH2));
            }
        }

        bool _IsChillerErrorHighCirculatingFluidDischargePressureRiseCH2;
        public bool IsChillerErrorHighCirculatingFluidDischargePressureRiseCH2
        {
            get => _IsChillerErrorHighCirculatingFluidDischargePressureRiseCH2;
            set
            {
                SetProperty(ref _IsChillerErrorHighCirculatingFluidDischargePressureRiseCH2, value, nameof(IsChillerErrorHighCirculatingFluidDischargePressureRiseCH2));
            }
        }

        bool _IsChillerErrorLowCirculatingFluidDischargePressureRiseCH2;
        public bool IsChillerErrorLowCirculatingFluidDischargePressureRiseCH2
        {
            get => _IsChillerErrorLowCirculatingFluidDischargePressureRiseCH2;
            set
            {
                SetProperty(ref _IsChillerErrorLowCirculatingFluidDischargePressureRiseCH2, value, nameof(IsChillerErrorLowCirculatingFluidDischargePressureRiseCH2));
            }
        }

        bool _IsChillerErrorLowCirculatingFluidDischargePressureRiseErrorCH2;
        public bool IsChillerErrorLowCirculatingFluidDischargePressureRiseErrorCH2
        {
            get => _IsChillerErrorLowCirculatingFluidDischargePressureRiseErrorCH2;
            set
            {
                SetProperty(ref _IsChillerErrorLowCirculatingFluidDischargePressureRiseErrorCH2, value, nameof(IsChillerErrorLowCirculatingFluidDischargePressureRiseErrorCH2));
            }
        }

        bool _IsChillerErrorCirculatingFluidFlowSensorErrorCH2;
        public bool IsChillerErrorCirculatingFluidFlowSensorErrorCH2
        {
            get => _IsChillerErrorCirculatingFluidFlowSensorErrorCH2;
            set
            {
                SetProperty(ref _IsChillerErrorCirculatingFluidFlowSensorErrorCH2, value, nameof(IsChillerErrorCirculatingFluidFlowSensorErrorCH2));
            }
        }

        bool _IsChillerErrorElectricalConductivityIncreaseCH1;
        /// <summary>
        /// Set from AlamSt2 bit 0x0800, not 0x0400. The CH2 flag declared below takes the lower
        /// bit, so for this pair the declaration order and the bit order are reversed.
        /// </summary>
        public bool IsChillerErrorElectricalConductivityIncreaseCH1
        {
            get => _IsChillerErrorElectricalConductivityIncreaseCH1;
            set
            {
                SetProperty(ref _IsChillerErrorElectricalConductivityIncreaseCH1, value, nameof(IsChillerErrorElectricalConductivityIncreaseCH1));
            }
        }
        bool _IsChillerErrorElectricalConductivityIncreaseCH2;
        /// <summary>
        /// Set from AlamSt2 bit 0x0400, which is one bit below its CH1 counterpart.
        /// </summary>
        public bool IsChillerErrorElectricalConductivityIncreaseCH2
        {
            get => _IsChillerErrorElectricalConductivityIncreaseCH2;
            set
            {
                SetProperty(ref _IsChillerErrorElectricalConductivityIncreaseCH2, value, nameof(IsChillerErrorElectricalConductivityIncreaseCH2));
            }
        }

        bool _IsChillerErrorContactInputSignal1Detection;
        /// <summary>
        /// The two contact-input flags take AlamSt2 bits 0x2000 and 0x4000. Bit 0x1000 between them
        /// goes to IsChillerTemp3.
        /// </summary>
        public bool IsChillerErrorContactInputSignal1Detection
        {
            get => _IsChillerErrorContactInputSignal1Detection;
            set
            {
                SetProperty(ref _IsChillerErrorContactInputSignal1Detection, value, nameof(IsChillerErrorContactInputSignal1Detection));
            }
        }

        bool _IsChillerErrorContactInputSignal2Detection;
        public bool IsChillerErrorContactInputSignal2Detection
        {
            get => _IsChillerErrorContactInputSignal2Detection;
            set
            {
                SetProperty(ref _IsChillerErrorContactInputSignal2Detection, value, nameof(IsChillerErrorContactInputSignal2Detection));
            }
        }

        bool _IsChillerErrorCirculatingFluidFlowRateFailureErrorCH2;
        /// <summary>
        /// The AlamSt3 word begins here. Bit 0x0001 feeds this flag, and the flags below, through
        /// the CH2 pump communication flag, take 0x0002 through 0x1000 in declaration order.
        /// </summary>
        public bool IsChillerErrorCirculatingFluidFlowRateFailureErrorCH2
        {
            get => _IsChillerErrorCirculatingFluidFlowRateFailureErrorCH2;
            set
            {
                SetProperty(ref _IsChillerErrorCirculatingFluidFlowRateFailureErrorCH2, value, nameof(IsChillerErrorCirculatingFluidFlowRateFailureErrorCH2));
            }
        }

        bool _IsChillerErrorCommunicationError;
        public bool IsChillerErrorCommunicationError
        {
            get => _IsChillerErrorCommunicationError;
            set
            {
                SetProperty(ref _IsChillerErrorCommunicationError, value, nameof(IsChillerErrorCommunicationError));
            }
        }

        bool _IsChillerErrorOutsideAmbientTemperatureRange;
        public bool IsChillerErrorOutsideAmbientTemperatureRange
        {
            get => _IsChillerErrorOutsideAmbientTemperatureRange;
            set
            {
                SetProperty(ref _IsChillerErrorOutsideAmbientTemperatureRange, value, nameof(IsChillerErrorOutsideAmbientTemperatureRange));
            }
        }

        bool _IsChillerErrorMaintenanceAlarm;
        public bool IsChillerErrorMaintenanceAlarm
        {
            get => _IsChillerErrorMaintenanceAlarm;
            set
            {
                SetProperty(ref _IsChillerErrorMaintenanceAlarm, value, nameof(IsChillerErrorMaintenanceAlarm));
            }
        }

        bool _IsChillerErrorFreezingCircuitAbnormality;
        public bool IsChillerErrorFreezingCircuitAbnormality
        {
            get => _IsChillerErrorFreezingCircuitAbnormality;
            set
            {
                SetProperty(ref _IsChillerErrorFreezingCircuitAbnormality, value, nameof(IsChillerErrorFreezingCircuitAbnormality));
            }
        }

        bool _IsChillerErrorSensorError;
        public bool IsChillerErrorSensorError
        {
            get => _IsChillerErrorSensorError;
            set
            {
                SetProperty(ref _IsChillerErrorSensorError, value, nameof(IsChillerErrorSensorError));
            }
        }

        bool _IsChillerErrorControllerError;
        public bool IsChillerErrorControllerError
        {
            get => _IsChillerErrorControllerError;
            set
            {
                SetProperty(ref _IsChillerErrorControllerError, value, nameof(IsChillerErrorControllerError));
            }
        }

        bool _IsChillerErrorRefrigeratorInverterError;
        public bool IsChillerErrorRefrigeratorInverterError
        {
            get => _IsChillerErrorRefrigeratorInverterError;
            set
            {
                SetProperty(ref _IsChillerErrorRefrigeratorInverterError, value, nameof(IsChillerErrorRefrigeratorInverterError));
            }
        }

        bool _IsChillerErrorRefrigeratorInverterCommunicationError;
        public bool IsChillerErrorRefrigeratorInverterCommunicationError
        {
            get => _IsChillerErrorRefrigeratorInverterCommunicationError;
            set
            {
                SetProperty(ref _IsChillerErrorRefrigeratorInverterCommunicationError, value, nameof(IsChillerErrorRefrigeratorInverterCommunicationError));
            }
        }

        bool _IsChillerErrorPumpInverterErrorCH1;
        public bool IsChillerErrorPumpInverterErrorCH1
        {
            get => _IsChillerErrorPumpInverterErrorCH1;
            set
            {
                SetProperty(ref _IsChillerErrorPumpInverterErrorCH1, value, nameof(IsChillerErrorPumpInverterErrorCH1));
            }
        }

        bool _IsChillerErrorPumpInverterCommunicationErrorCH1;
        public bool IsChillerErrorPumpInverterCommunicationErrorCH1
        {
            get => _IsChillerErrorPumpInverterCommunicationErrorCH1;
            set
            {
                SetProperty(ref _IsChillerErrorPumpInverterCommunicationErrorCH1, value, nameof(IsChillerErrorPumpInverterCommunicationErrorCH1));
            }
        }

        bool _IsChillerErrorPumpInverterErrorCH2;
        public bool IsChillerErrorPumpInverterErrorCH2
        {
            get => _IsChillerErrorPumpInverterErrorCH2;
            set
            {
                SetProperty(ref _IsChillerErrorPumpInverterErrorCH2, value, nameof(IsChillerErrorPumpInverterErrorCH2));
            }
        }

        bool _IsChillerErrorPumpInverterCommunicationErrorCH2;
        public bool IsChillerErrorPumpInverterCommunicationErrorCH2
        {
            get => _IsChillerErrorPumpInverterCommunicationErrorCH2;
            set
            {
                SetProperty(ref _IsChillerErrorPumpInverterCommunicationErrorCH2, value, nameof(IsChillerErrorPumpInverterCommunicationErrorCH2));
            }
        }

        bool _IsChillerTemp1;
        /// <summary>
        /// IsChillerTemp1 to IsChillerTemp7 take the bits left over by the named flags. Temp1 takes
        /// AlamSt1 0x0010, Temp2 takes AlamSt1 0x0080, Temp3 and Temp4 take AlamSt2 0x1000 and
        /// 0x8000, and Temp5 to Temp7 take AlamSt3 0x2000, 0x4000 and 0x8000.
        /// </summary>
        public bool IsChillerTemp1
        {
            get => _IsChillerTemp1;
            set
            {
                SetProperty(ref _IsChillerTemp1, value, nameof(IsChillerTemp1));
            }
        }

        bool _IsChillerTemp2;
        public bool IsChillerTemp2
        {
            get => _IsChillerTemp2;
            set
            {
                SetProperty(ref _IsChillerTemp2, value, nameof(IsChillerTemp2));
            }
        }

        bool _IsChillerTemp3;
        public bool IsChillerTemp3
        {
            get => _IsChillerTemp3;
            set
            {
                SetProperty(ref _IsChillerTemp3, value, nameof(IsChillerTemp3));
            }
        }

        bool _IsChillerTemp4;
        public bool IsChillerTemp4
        {
            get => _IsChillerTemp4;
            set
            {
                SetProperty(ref _IsChillerTemp4, value, nameof(IsChillerTemp4));
            }
        }

        bool _IsChillerTemp5;
        public bool IsChillerTemp5
        {
            get => _IsChillerTemp5;
            set
            {
                SetProperty(ref _IsChillerTemp5, value, nameof(IsChillerTemp5));
            }
        }

        bool _IsChillerTemp6;
        public bool IsChillerTemp6
        {
            get => _IsChillerTemp6;
            set
            {
                SetProperty(ref _IsChillerTemp6, value, nameof(IsChillerTemp6));
            }
        }

        bool _IsChillerTemp7;
        public bool IsChillerTemp7
        {
            get => _IsChillerTemp7;
            set
            {
                SetProperty(ref _IsChillerTemp7, value, nameof(IsChillerTemp7));
            }
        }

        /// <summary>
        /// Read from the environment and used only inside the constructor, to look up the device
        /// and its configuration.
        /// </summary>
        readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Device resolved by id. Polling and every command go through its _SmcChiller member,
        /// while its IsSimul and IsActivated flags gate each tick.
        /// </summary>
        readonly SmcChiller _SmcChiller;
        readonly SmcChillerConfig _Config;
        /// <summary>
        /// Null until the constructor sets it to "CH1". Only the exact strings "CH1" and "CH2" are
        /// recognised by OnMonitoring, while ChillerChangeTemp passes the string through to the
        /// device unchanged.
        /// </summary>
        private string CurrentChannel = null;

        #endregion
        #region Command
        public ICommand CMD_ChannelChanged { get; }
        public ICommand CMD_ChillerChangeTemp { get; }
        public ICommand CMD_ChillerOn { get; }
        public ICommand CMD_ChillerOff { get; }
        #endregion
        /// <summary>
        /// Public so that other code can stop or restart polling directly, in addition to the
        /// CMD_VisibleChanged path.
        /// </summary>
        public DispatcherTimer MonitorTimer { get; }
        public ICommand CMD_VisibleChanged { get; }

        /// <summary>
        /// deviceId must name a device that is an SmcChiller. If it does not, the as-cast gives
        /// null and reading DeviceId on the next line throws NullReferenceException before any
        /// command or timer exists.
        /// </summary>
        public UCSmcChiller_HRLDeviceViewModel(IAuroraEnvironment aurora, string deviceId)
        {
            _deviceManager = aurora.DeviceManager;
            _SmcChiller = _deviceManager[deviceId] as SmcChiller;
            // The configuration is looked up by the resolved device's own DeviceId rather than by
            // the deviceId argument.
            _Config = _deviceManager.GetDeviceConfig(_SmcChiller.DeviceId) as SmcChillerConfig;
            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_ChillerChangeTemp = new DelegateCommand(ChillerChangeTemp);
            CMD_ChillerOn = new DelegateCommand(ChillerOn);            
            CMD_ChillerOff = new DelegateCommand(ChillerOff);
            CMD_ChannelChanged = new DelegateCommand(ChannelChanged);

            // A DispatcherTimer ticks on the dispatcher of the thread that creates it. This means
            // OnMonitoring, and every property write it makes, runs on that thread rather than on
            // a worker thread.
            MonitorTimer = new DispatcherTimer();
            // Tick is subscribed before Start, so no interval elapses without the handler
            // attached.
            MonitorTimer.Tick += OnMonitoring;
            // Polls once per second, so a change on the device appears in the view about one
            // second later at most, plus the time the device calls take.
            MonitorTimer.Interval = TimeSpan.FromMilliseconds(1000);
            MonitorTimer.Start();
            IsChillerStatusRun = false;
            // Setting the channel after Start is still in time. A Tick cannot run on this
            // dispatcher while the constructor is running on it, so the first tick already sees
            // "CH1".
            CurrentChannel = "CH1";
        }

        /// <summary>
        /// Runs on every timer tick. It refreshes the device data, then rewrites every bound
        /// property from it. Flags are recomputed from scratch each time, so a bit that clears on
        /// the device clears its flag on the next tick.
        /// </summary>
        private void OnMonitoring(object sender, EventArgs e)
        {
            // In simulation, or while the device is not activated, no device call is made and
            // every property keeps its last value.
            if (_SmcChiller.IsSimul || !_SmcChiller.IsActivated)
                return;

            // The refresh is called before the read on every tick, so each tick reads monitoring
            // items fetched on that same tick.
            _SmcChiller._SmcChiller.UpdateMonitoringItems();
            // If the returned items are not the HRL type, the as-cast gives null and the first
            // member access below throws NullReferenceException inside the Tick handler.
            SmcChiller_HRLMonitoringItems MonitorItems = _SmcChiller._SmcChiller.GetMonitoringItems() as SmcChiller_HRLMonitoringItems;

            // Chooses which channel's pair of temperatures to show. For example, with
            // CurrentChannel "CH2", CurrentTemp takes CurrentTempCH2 and SettingTemp takes
            // TargetTempCH2. With any other value, both are left unchanged.
            if(CurrentChannel == "CH1")
            {
                CurrentTemp = MonitorItems.CurrentTempCH1;
                SettingTemp = MonitorItems.TargetTempCH1;
            }
            else if (CurrentChannel == "CH2")
            {
                CurrentTemp = MonitorItems.CurrentTempCH2;
                SettingTemp = MonitorItems.TargetTempCH2;
            }

            // Written for every polled tick whatever the selected channel.
            TemperatureStatus =  MonitorItems.TempStatus;

            // Each mask is a single positive bit, so "> 0" is true exactly when that bit is set.
            // For example, a Status of 0x0013 gives Run true, HeavyAlarm true, LightAlarm false,
            // TempReadyCH1 true and TempReadyCH2 false.
            IsChillerStatusRun = (MonitorItems.Status & 0x0001) > 0; 
            IsChillerStatusHeavyAlarm = (MonitorItems.Status & 0x0002) > 0;
            IsChillerStatusLightAlarm = (MonitorItems.Status & 0x0004) > 0;
            IsChillerStatusTempReadyCH1 = (MonitorItems.Status & 0x0010) > 0;
            IsChillerStatusTempReadyCH2 = (MonitorItems.Status & 0x0020) > 0;

            // All 16 bits of AlamSt1 are mapped, one flag each. For example, AlamSt1 = 0x0210 sets
            // IsChillerTemp1 (0x0010) and IsChillerErrorHighCirculatingFluidTempCH1 (0x0200) true,
            // and sets the other fourteen false.
            IsChillerErrorLevelInTankErrorCH1               = (MonitorItems.AlamSt1 & 0x0001) > 0;
            IsChillerErrorLevelInTankCH1                    = (MonitorItems.AlamSt1 & 0x0002) > 0;
            IsChillerErrorLevelInTankErrorCH2               = (MonitorItems.AlamSt1 & 0x0004) > 0;
            IsChillerErrorLevelInTankCH2                    = (MonitorItems.AlamSt1 & 0x0008) > 0;
            IsChillerTemp1                                  = (MonitorItems.AlamSt1 & 0x0010) > 0;
            IsChillerErrorFanError                          = (MonitorItems.AlamSt1 & 0x0020) > 0;
            IsChillerErrorFanErrorInUnit                    = (MonitorItems.AlamSt1 & 0x0040) > 0;
            IsChillerTemp2                                  = (MonitorItems.AlamSt1 & 0x0080) > 0;
            IsChillerErrorHighCirculatingFluidTempErrorCH1  = (MonitorItems.AlamSt1 & 0x0100) > 0;
            IsChillerErrorHighCirculatingFluidTempCH1       = (MonitorItems.AlamSt1 & 0x0200) > 0;
            IsChillerErrorLowCirculatingFluidTempCH1        = (MonitorItems.AlamSt1 & 0x0400) > 0;
            IsChillerErrorTempReadyAlarmCH1                 = (MonitorItems.AlamSt1 & 0x0800) > 0;
            IsChillerErrorHighCirculatingFluidTempErrorCH2  = (MonitorItems.AlamSt1 & 0x1000) > 0;
            IsChillerErrorHighCirculatingFluidTempCH2       = (MonitorItems.AlamSt1 & 0x2000) > 0;
            IsChillerErrorLowCirculatingFluidTempCH2        = (MonitorItems.AlamSt1 & 0x4000) > 0;
            IsChillerErrorTempReadyAlarmCH2                 = (MonitorItems.AlamSt1 & 0x8000) > 0;

            // All 16 bits of AlamSt2 are mapped. Note that 0x0400 drives the CH2 conductivity flag
            // and 0x0800 drives the CH1 flag.
            IsChillerErrorHeatExchangerHighTemperatureErrorCH1              = (MonitorItems.AlamSt2 & 0x0001) > 0;
            IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH1   = (MonitorItems.AlamSt2 & 0x0002) > 0;
            IsChillerErrorHighCirculatingFluidDischargePressureRiseCH1      = (MonitorItems.AlamSt2 & 0x0004) > 0;
            IsChillerErrorLowCirculatingFluidDischargePressureRiseCH1       = (MonitorItems.AlamSt2 & 0x0008) > 0;
            IsChillerErrorCirculatingFluidDischargePressureSensorErrorCH2   = (MonitorItems.AlamSt2 & 0x0010) > 0;
            IsChillerErrorHighCirculatingFluidDischargePressureRiseErrorCH2 = (MonitorItems.AlamSt2 & 0x0020) > 0;
            IsChillerErrorHighCirculatingFluidDischargePressureRiseCH2      = (MonitorItems.AlamSt2 & 0x0040) > 0;
            IsChillerErrorLowCirculatingFluidDischargePressureRiseCH2       = (MonitorItems.AlamSt2 & 0x0080) > 0;
            IsChillerErrorLowCirculatingFluidDischargePressureRiseErrorCH2  = (MonitorItems.AlamSt2 & 0x0100) > 0;
            IsChillerErrorCirculatingFluidFlowSensorErrorCH2                = (MonitorItems.AlamSt2 & 0x0200) > 0;
            IsChillerErrorElectricalConductivityIncreaseCH2                 = (MonitorItems.AlamSt2 & 0x0400) > 0;
            IsChillerErrorElectricalConductivityIncreaseCH1                 = (MonitorItems.AlamSt2 & 0x0800) > 0;
            IsChillerTemp3                                                  = (MonitorItems.AlamSt2 & 0x1000) > 0;
            IsChillerErrorContactInputSignal1Detection                      = (MonitorItems.AlamSt2 & 0x2000) > 0;
            IsChillerErrorContactInputSignal2Detection                      = (MonitorItems.AlamSt2 & 0x4000) > 0;
            IsChillerTemp4                                                  = (MonitorItems.AlamSt2 & 0x8000) > 0;

            // All 16 bits of AlamSt3 are mapped. For example, AlamSt3 = 0x0202 sets
            // IsChillerErrorCommunicationError (0x0002) and IsChillerErrorPumpInverterErrorCH1
            // (0x0200) true, and sets the rest false.
            IsChillerErrorCirculatingFluidFlowRateFailureErrorCH2   = (MonitorItems.AlamSt3 & 0x0001) > 0;
            IsChillerErrorCommunicationError                        = (MonitorItems.AlamSt3 & 0x0002) > 0;
            IsChillerErrorOutsideAmbientTemperatureRange            = (MonitorItems.AlamSt3 & 0x0004) > 0;
            IsChillerErrorMaintenanceAlarm                          = (MonitorItems.AlamSt3 & 0x0008) > 0;
            IsChillerErrorFreezingCircuitAbnormality                = (MonitorItems.AlamSt3 & 0x0010) > 0;
            IsChillerErrorSensorError                               = (MonitorItems.AlamSt3 & 0x0020) > 0;
            IsChillerErrorControllerError                           = (MonitorItems.AlamSt3 & 0x0040) > 0;
            IsChillerErrorRefrigeratorInverterError                 = (MonitorItems.AlamSt3 & 0x0080) > 0;
            IsChillerErrorRefrigeratorInverterCommunicationError    = (MonitorItems.AlamSt3 & 0x0100) > 0;
            IsChillerErrorPumpInverterErrorCH1                      = (MonitorItems.AlamSt3 & 0x0200) > 0;
            IsChillerErrorPumpInverterCommunicationErrorCH1         = (MonitorItems.AlamSt3 & 0x0400) > 0;
            IsChillerErrorPumpInverterErrorCH2                      = (MonitorItems.AlamSt3 & 0x0800) > 0;
            IsChillerErrorPumpInverterCommunicationErrorCH2         = (MonitorItems.AlamSt3 & 0x1000) > 0;
            IsChillerTemp5                                          = (MonitorItems.AlamSt3 & 0x2000) > 0;
            IsChillerTemp6                                          = (MonitorItems.AlamSt3 & 0x4000) > 0;
            IsChillerTemp7                                          = (MonitorItems.AlamSt3 & 0x8000) > 0;
        }

        /// <summary>
        /// The parameter must be a boxed bool. A null value throws NullReferenceException when
        /// unboxed, and any other type throws InvalidCastException. A true value resumes polling
        /// and a false value pauses it; while paused, the properties keep their last values.
        /// </summary>
        private void VisibleChanged(object obj)
        {

            if ((bool)obj)
            {
                MonitorTimer.Start();
            }
            else
            {
                MonitorTimer.Stop();
            }
        }

        /// <summary>
        /// Sends the view-entered ChillerSetTemp to whichever channel is current. No range check is
        /// made here. SettingTemp shows the result only after a later tick reads it back from the
        /// device.
        /// </summary>
        private void ChillerChangeTemp(object obj)
        {
            _SmcChiller._SmcChiller.SetTargetTemp(CurrentChannel, ChillerSetTemp);
        }

        /// <summary>
        /// Asks the device to start running. IsChillerStatusRun is left alone here and follows the
        /// device's Status bit on the next polled tick.
        /// </summary>
        private void ChillerOn(object obj)
        {
            _SmcChiller._SmcChiller.SetRunStart(true);
        }

        /// <summary>
        /// Asks the device to stop running. As with ChillerOn, the run flag updates from the device
        /// on a later tick, not here.
        /// </summary>
        private void ChillerOff(object obj)
        {
            _SmcChiller._SmcChiller.SetRunStart(false);
        }

        /// <summary>
        /// The parameter must be a string or null; any other type throws InvalidCastException. A
        /// null or unknown string makes OnMonitoring stop updating CurrentTemp and SettingTemp. The
        /// displayed temperatures switch to the new channel only on the next tick.
        /// </summary>
        private void ChannelChanged(object obj)
        {
            CurrentChannel = (string)obj;
            // Clears the pending set value so that a number entered for one channel is not carried
            // over to the other.
            ChillerSetTemp = 0;
        }
    }
}
