/*
 * Polls one SMC chiller once per second, exposes its temperatures and alarm flags as bindable
 * properties, and sends temperature and run commands back to it. The constructor resolves the
 * device from the device manager, wires four commands and starts a DispatcherTimer. On each tick,
 * OnMonitoring refreshes the device's monitoring items and decodes a status word and three alarm
 * words, bit by bit, into booleans. The view stops and restarts that timer through
 * CMD_VisibleChanged, so polling follows visibility only if those events are forwarded. The
 * command handlers write to the same inner device object, _SmcChiller._SmcChiller, that the timer
 * reads.
 */
using Aurora;
using Aurora.Api;
using Aurora.Api.Manager;
using Aurora.View;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace AuroraChiller
{
    /// <summary>
    /// UCChillerViewModel creates this class when the configured type is HRS and shows it through
    /// SelectedViewModel.
    /// </summary>
    public class UCSmcChiller_HRSDeviceViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Copied from the monitoring items' CurrentTemp on every tick that passes the simulation
        /// and activation check. It stays 0 until such a tick.
        /// </summary>
        private double _CurrentTemp = 0;
        public double CurrentTemp{
            get{return _CurrentTemp;} 
            set{SetProperty(ref _CurrentTemp, value);}
        }
        /// <summary>
        /// Read back from the device's TargetTemp each tick, so it shows what the chiller reports
        /// rather than what the user typed into ChillerSetTemp.
        /// </summary>
        private double _SettingTemp = 0;
        public double SettingTemp{
            get{return _SettingTemp;}
            set{SetProperty(ref _SettingTemp, value);}
        }

        private int _Status = 0;
        public int Status{
            get{return _Status;}
            set{SetProperty(ref _Status, value);}
        }

        #region Chiller HRS
        /// <summary>
        /// The temperature the user edits. ChillerChangeTemp sends it to the device, and polling
        /// never writes it, so a typed value survives every tick.
        /// </summary>
        private double _ChillerSetTemp = 0;
        public double ChillerSetTemp
        {
            get { return _ChillerSetTemp; }
            set { SetProperty(ref _ChillerSetTemp, value); }
        }

        /// <summary>
        /// Run is bit 0 of Status1. Only bits 0, 1, 2 and 9 of that word are decoded; the rest are
        /// ignored.
        /// </summary>
        private bool _IsChillerStatusRun = false;
        public bool IsChillerStatusRun
        {
            get { return _IsChillerStatusRun; }
            set { SetProperty(ref _IsChillerStatusRun, value); }
        }

        /// <summary>
        /// Heavy alarm is bit 1 of Status1, light alarm is bit 2, and ready is bit 9.
        /// </summary>
        private bool _IsChillerStatusHeavyAlarm = false;
        public bool IsChillerStatusHeavyAlarm
        {
            get { return _IsChillerStatusHeavyAlarm; }
            set { SetProperty(ref _IsChillerStatusHeavyAlarm, value); }
        }

        private bool _IsChillerStatusLightAlarm = false;
        public bool IsChillerStatusLightAlarm
        {
            get { return _IsChillerStatusLightAlarm; }
            set { SetProperty(ref _IsChillerStatusLightAlarm, value); }
        }

        private bool _IsChillerStatusReady = false;
        public bool IsChillerStatusReady
        {
            get { return _IsChillerStatusReady; }
            set { SetProperty(ref _IsChillerStatusReady, value); }
        }

        /// <summary>
        /// Each IsChillerError property below is one alarm bit, declared in bit order. AlamSt1 bits
        /// 0 to 15 run from this property through
        /// IsChillerErrorRefrigerantCircuitPressureLowPressureSideRise. Adding or moving a flag
        /// means changing both the property and its shift in OnMonitoring.
        /// </summary>
        private bool _IsChillerErrorLowLevelInTank = false;
        public bool IsChillerErrorLowLevelInTank
        {
            get { return _IsChillerErrorLowLevelInTank; }
            set { SetProperty(ref _IsChillerErrorLowLevelInTank, value); }
        }

        private bool _IsChillerErrorHighCirculatingFluidDischargeTemp = false;
        public bool IsChillerErrorHighCirculatingFluidDischargeTemp
        {
            get { return _IsChillerErrorHighCirculatingFluidDischargeTemp; }
            set { SetProperty(ref _IsChillerErrorHighCirculatingFluidDischargeTemp, value); }
        }

        private bool _IsChillerErrorCirculatingFluidDischargeTempRise = false;
        public bool IsChillerErrorCirculatingFluidDischargeTempRise
        {
            get { return _IsChillerErrorCirculatingFluidDischargeTempRise; }
            set { SetProperty(ref _IsChillerErrorCirculatingFluidDischargeTempRise, value); }
        }

        private bool _IsChillerErrorCirculatingFluidDischargeTemp = false;
        public bool IsChillerErrorCirculatingFluidDischargeTemp
        {
            get { return _IsChillerErrorCirculatingFluidDischargeTemp; }
            set { SetProperty(ref _IsChillerErrorCirculatingFluidDischargeTemp, value); }
        }

        private bool _IsChillerErrorHighCirculatingFluidReturnTemp = false;
        public bool IsChillerErrorHighCirculatingFluidReturnTemp
        {
            get { return _IsChillerErrorHighCirculatingFluidReturnTemp; }
            set { SetProperty(ref _IsChillerErrorHighCirculatingFluidReturnTemp, value); }
        }

        private bool _IsChillerErrorHighCirculatingFluidDischargePressure = false;
        public bool IsChillerErrorHighCirculatingFluidDischargePressure
        {
            get { return _IsChillerErrorHighCirculatingFluidDischargePressure; }
            set { SetProperty(ref _IsChillerErrorHighCirculatingFluidDischargePressure, value); }
        }

        private bool _IsChillerErrorAbnormalPumpOperation = false;
        public bool IsChillerErrorAbnormalPumpOperation
        {
            get { return _IsChillerErrorAbnormalPumpOperation; }
            set { SetProperty(ref _IsChillerErrorAbnormalPumpOperation, value); }
        }

        private bool _IsChillerErrorCirculatingFluidDischargePressureRise = false;
        public bool IsChillerErrorCirculatingFluidDischargePressureRise
        {
            get { return _IsChillerErrorCirculatingFluidDischargePressureRise; }
            set { SetProperty(ref _IsChillerErrorCirculatingFluidDischargePressureRise, value); }
        }

        private bool _IsChillerErrorCirculatingFluidDischargePressureDrop = false;
        public bool IsChillerErrorCirculatingFluidDischargePressureDrop
        {
            get { return _IsChillerErrorCirculatingFluidDischargePressureDrop; }
            set { SetProperty(ref _IsChillerErrorCirculatingFluidDischargePressureDrop, value); }
        }

        private bool _IsChillerErrorHighCompressorIntakeTemp = false;
        public bool IsChillerErrorHighCompressorIntakeTemp
        {
            get { return _IsChillerErrorHighCompressorIntakeTemp; }
            set { SetProperty(ref _IsChillerErrorHighCompressorIntakeTemp, value); }
        }

        private bool _IsChillerErrorLowCompressorIntakeTemp = false;
        public bool IsChillerErrorLowCompressorIntakeTemp
        {
            get { return _IsChillerErrorLowCompressorIntakeTemp; }
            set { SetProperty(ref _IsChillerErrorLowCompressorIntakeTemp, value); }
        }

        private bool _IsChillerErrorLowSuperHeatTemperature = false;
        public bool IsChillerErrorLowSuperHeatTemperature
        {
            get { return _IsChillerErrorLowSuperHeatTemperature; }
            set { SetProperty(ref _IsChillerErrorLowSuperHeatTemperature, value); }
        }

        private bool _IsChillerErrorHighCompressorDischargePressure = false;
        public bool IsChillerErrorHighCompressorDischargePressure
        {
            get { return _IsChillerErrorHighCompressorDischargePressure; }
            set { SetProperty(ref _IsChillerErrorHighCompressorDischargePressure, value); }
        }

        /// <summary>
        /// Bit 13 of AlamSt1, decoded and raised like every other alarm bit.
        /// </summary>
        private bool _IsChillerErrorUnUsed = false;
        public bool IsChillerErrorUnUsed
        {
            get { return _IsChillerErrorUnUsed; }
            set { SetProperty(ref _IsChillerErrorUnUsed, value); }
        }

        private bool _IsChillerErrorRefrigerantCircuitPressureHighPressureSideDrop = false;
        public bool IsChillerErrorRefrigerantCircuitPressureHighPressureSideDrop
        {
            get { return _IsChillerErrorRefrigerantCircuitPressureHighPressureSideDrop; }
            set { SetProperty(ref _IsChillerErrorRefrigerantCircuitPressureHighPressureSideDrop, value); }
        }

        private bool _IsChillerErrorRefrigerantCircuitPressureLowPressureSideRise = false;
        public bool IsChillerErrorRefrigerantCircuitPressureLowPressureSideRise
        {
            get { return _IsChillerErrorRefrigerantCircuitPressureLowPressureSideRise; }
            set { SetProperty(ref _IsChillerErrorRefrigerantCircuitPressureLowPressureSideRise, value); }
        }

        /// <summary>
        /// AlamSt2 bits 0 to 15 start here and end at
        /// IsChillerErrorContactInput2SignalDetectionAlarm.
        /// </summary>
        private bool _IsChillerErrorRefrigerantCircuitPressureLowPressureSideDrop = false;
        public bool IsChillerErrorRefrigerantCircuitPressureLowPressureSideDrop
        {
            get { return _IsChillerErrorRefrigerantCircuitPressureLowPressureSideDrop; }
            set { SetProperty(ref _IsChillerErrorRefrigerantCircuitPressureLowPressureSideDrop, value); }
        }

        private bool _IsChillerErrorCompressorOverload = false;
        public bool IsChillerErrorCompressorOverload
        {
            get { return _IsChillerErrorCompressorOverload; }
            set { SetProperty(ref _IsChillerErrorCompressorOverload, value); }
        }

        private bool _IsChillerErrorCommunicationError = false;
        public bool IsChillerErrorCommunicationError
        {
            get { return _IsChillerErrorCommunicationError; }
            set { SetProperty(ref _IsChillerErrorCommunicationError, value); }
        }

        private bool _IsChillerErrorMemoryError = false;
        public bool IsChillerErrorMemoryError
        {
            get { return _IsChillerErrorMemoryError; }
            set { SetProperty(ref _IsChillerErrorMemoryError, value); }
        }

        private bool _IsChillerErrorDCLineFuseCut = false;
        public bool IsChillerErrorDCLineFuseCut
        {
            get { return _IsChillerErrorDCLineFuseCut; }
            set { SetProperty(ref _IsChillerErrorDCLineFuseCut, value); }
        }

        private bool _IsChillerErrorCirculatingFluidDischargeTempSensorFailure = false;
        public bool IsChillerErrorCirculatingFluidDischargeTempSensorFailure
        {
            get { return _IsChillerErrorCirculatingFluidDischargeTempSensorFailure; }
            set { SetProperty(ref _IsChillerErrorCirculatingFluidDischargeTempSensorFailure, value); }
        }

        private bool _IsChillerErrorCirculatingFluidReturnTempSensorFailure = false;
        public bool IsChillerErrorCirculatingFluidReturnTempSensorFailure
        {
            get { return _IsChillerErrorCirculatingFluidReturnTempSensorFailure; }
            set { SetProperty(ref _IsChillerErrorCirculatingFluidReturnTempSensorFailure, value); }
        }

        private bool _IsChillerErrorCompressorIntakeTempSensorFailure = false;
        public bool IsChillerErrorCompressorIntakeTempSensorFailure
        {
            get { return _IsChillerErrorCompressorIntakeTempSensorFailure; }
            set { SetProperty(ref _IsChillerErrorCompressorIntakeTempSensorFailure, value); }
        }

        private bool _IsChillerErrorCirculatingFluidDischargePressureSensorFailure = false;
        public bool IsChillerErrorCirculatingFluidDischargePressureSensorFailure
        {
            get { return _IsChillerErrorCirculatingFluidDischargePressureSensorFailure; }
            set { SetProperty(ref _IsChillerErrorCirculatingFluidDischargePressureSensorFailure, value); }
        }

        private bool _IsChillerErrorCompressorDischargePressureSensorFailure = false;
        public bool IsChillerErrorCompressorDischargePressureSensorFailure
        {
            get { return _IsChillerErrorCompressorDischargePressureSensorFailure; }
            set { SetProperty(ref _IsChillerErrorCompressorDischargePressureSensorFailure, value); }
        }

        private bool _IsChillerErrorCompressorIntakePressureSensorFailure = false;
        public bool IsChillerErrorCompressorIntakePressureSensorFailure
        {
            get { return _IsChillerErrorCompressorIntakePressureSensorFailure; }
            set { SetProperty(ref _IsChillerErrorCompressorIntakePressureSensorFailure, value); }
        }

        private bool _IsChillerErrorMaintenanceOfPump = false;
        public bool IsChillerErrorMaintenanceOfPump
        {
            get { return _IsChillerErrorMaintenanceOfPump; }
            set { SetProperty(ref _IsChillerErrorMaintenanceOfPump, value); }
        }

        private bool _IsChillerErrorMaintenanceOfFanMotor = false;
        public bool IsChillerErrorMaintenanceOfFanMotor
        {
            get { return _IsChillerErrorMaintenanceOfFanMotor; }
            set { SetProperty(ref _IsChillerErrorMaintenanceOfFanMotor, value); }
        }

        private bool _IsChillerErrorMaintenanceOfCompressor = false;
        public bool IsChillerErrorMaintenanceOfCompressor
        {
            get { return _IsChillerErrorMaintenanceOfCompressor; }
            set { SetProperty(ref _IsChillerErrorMaintenanceOfCompressor, value); }
        }

        private bool _IsChillerErrorContactInput1SignalDetectionAlarm = false;
        public bool IsChillerErrorContactInput1SignalDetectionAlarm
        {
            get { return _IsChillerErrorContactInput1SignalDetectionAlarm; }
            set { SetProperty(ref _IsChillerErrorContactInput1SignalDetectionAlarm, value); }
        }

        private bool _IsChillerErrorContactInput2SignalDetectionAlarm = false;
        public bool IsChillerErrorContactInput2SignalDetectionAlarm
        {
            get { return _IsChillerErrorContactInput2SignalDetectionAlarm; }
            set { SetProperty(ref _IsChillerErrorContactInput2SignalDetectionAlarm, value); }
        }

        /// <summary>
        /// AlamSt3 supplies only bits 0 to 3, ending at
        /// IsChillerErrorElectricResistivityConductivitySensorError. Higher bits of that word are
        /// not decoded.
        /// </summary>
        private bool _IsChillerErrorRefrigerantWaterLeakage = false;
        public bool IsChillerErrorRefrigerantWaterLeakage
        {
            get { return _IsChillerErrorRefrigerantWaterLeakage; }
            set { SetProperty(ref _IsChillerErrorRefrigerantWaterLeakage, value); }
        }

        private bool _IsChillerErrorElectricResistivityConductivityLevelRise = false;
        public bool IsChillerErrorElectricResistivityConductivityLevelRise
        {
            get { return _IsChillerErrorElectricResistivityConductivityLevelRise; }
            set { SetProperty(ref _IsChillerErrorElectricResistivityConductivityLevelRise, value); }
        }

        private bool _IsChillerErrorElectricResistivityConductivityLevelDrop = false;
        public bool IsChillerErrorElectricResistivityConductivityLevelDrop
        {
            get { return _IsChillerErrorElectricResistivityConductivityLevelDrop; }
            set { SetProperty(ref _IsChillerErrorElectricResistivityConductivityLevelDrop, value); }
        }

        private bool _IsChillerErrorElectricResistivityConductivitySensorError = false;
        public bool IsChillerErrorElectricResistivityConductivitySensorError
        {
            get { return _IsChillerErrorElectricResistivityConductivitySensorError; }
            set { SetProperty(ref _IsChillerErrorElectricResistivityConductivitySensorError, value); }
        }
        #endregion

        /// <summary>
        /// Each wraps a handler that ignores its parameter and calls the device directly.
        /// </summary>
        public ICommand CMD_ChillerChangeTemp { get; }
        public ICommand CMD_ChillerOn { get; }
        public ICommand CMD_ChillerOff { get; }

        /// <summary>
        /// Read only in the constructor, to resolve the device and its config.
        /// </summary>
        private readonly IDeviceManager _deviceManager = null;
        /// <summary>
        /// The outer device object. IsSimul and IsActivated are checked on it, while monitoring
        /// reads and commands go to its inner _SmcChiller member.
        /// </summary>
        private readonly SmcChiller _SmcChiller = null;

        private readonly SmcChillerConfig _Config = null;

        /// <summary>
        /// Public and started by the constructor. VisibleChanged is the only code here that stops
        /// or restarts it.
        /// </summary>
        public DispatcherTimer MonitorTimer { get; }

        /// <summary>
        /// Expects a boxed bool, such as the NewValue of an IsVisibleChanged event. Any other value
        /// makes the cast in VisibleChanged throw.
        /// </summary>
        public ICommand CMD_VisibleChanged { get; }

        /// <summary>
        /// deviceId must name a SmcChiller in the device manager. Otherwise _SmcChiller is null
        /// and the GetDeviceConfig call below throws.
        /// </summary>
        public UCSmcChiller_HRSDeviceViewModel(IAuroraEnvironment aurora, string deviceId)
        {
            this._deviceManager = aurora.DeviceManager;

            this._SmcChiller = this._deviceManager[deviceId] as SmcChiller;

            // The config is looked up by the device's own DeviceId. A config of another type
            // leaves _Config null.
            this._Config = this._deviceManager.GetDeviceConfig(_SmcChiller.DeviceId) as SmcChillerConfig;

            #region Command
            // DelegateCommand passes Execute's parameter to the handler; of the four handlers,
            // only VisibleChanged uses it.
            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);

            CMD_ChillerChangeTemp = new DelegateCommand(ChillerChangeTemp);
            CMD_ChillerOn = new DelegateCommand(ChillerOn);
            CMD_ChillerOff = new DelegateCommand(ChillerOff);
            #endregion

            #region 체크 Timer
            // DispatcherTimer raises Tick on the dispatcher's thread, so OnMonitoring can set
            // bound properties directly, and each device refresh also runs on that thread.
            MonitorTimer = new DispatcherTimer();
            MonitorTimer.Tick += OnMonitoring;

            // 1000 ms gives one poll per second while the timer is running.
            MonitorTimer.Interval = TimeSpan.FromMilliseconds(1000);

            // Polling begins at once, before any visibility event arrives, and stops only when
            // VisibleChanged receives false.
            MonitorTimer.Start();
            #endregion

            // Run reads false until a tick decodes Status1.
            IsChillerStatusRun = false;
        }

        /// <summary>
        /// Runs on every tick: it refreshes the device, copies two temperatures, then decodes
        /// Status1, AlamSt1, AlamSt2 and AlamSt3 into the bound flags, one bit per property.
        /// </summary>
        private void OnMonitoring(object sender, EventArgs e)
        {
            // In simulation, or while the device is not activated, the tick returns before
            // touching the device, so every property keeps its last value.
            if (_SmcChiller.IsSimul == true || _SmcChiller.IsActivated == false)
                return;

            // The refresh is requested before the items are read, on every tick.
            _SmcChiller._SmcChiller.UpdateMonitoringItems();

            // The reads below need SmcChiller_HRSMonitoringItems; the as cast yields null for any
            // other type.
            SmcChiller_HRSMonitoringItems monitorItem = _SmcChiller._SmcChiller.GetMonitoringItems() as SmcChiller_HRSMonitoringItems;
            CurrentTemp = monitorItem.CurrentTemp;
            SettingTemp = monitorItem.TargetTemp;

            // Each flag is (word >> n) & 1. For example, Status1 = 0x0205 sets bits 0, 2 and 9, so
            // Run, LightAlarm and Ready become true and HeavyAlarm false.
            IsChillerStatusRun = (((monitorItem.Status1 >> 0) & 0x0001) > 0) ? true : false;
            IsChillerStatusHeavyAlarm = (((monitorItem.Status1 >> 1) & 0x0001) > 0) ? true : false;
            IsChillerStatusLightAlarm = (((monitorItem.Status1 >> 2) & 0x0001) > 0) ? true : false;
            IsChillerStatusReady = (((monitorItem.Status1 >> 9) & 0x0001) > 0) ? true : false;

            // Bit n of AlamSt1 feeds the n-th flag of this block. For example, AlamSt1 = 0x8001
            // sets only LowLevelInTank (bit 0) and RefrigerantCircuitPressureLowPressureSideRise
            // (bit 15). Every other flag is written false, so a cleared alarm drops on the next
            // tick.
            IsChillerErrorLowLevelInTank = (((monitorItem.AlamSt1 >> 0) & 0x0001) > 0) ? true : false;
            IsChillerErrorHighCirculatingFluidDischargeTemp = (((monitorItem.AlamSt1 >> 1) & 0x0001) > 0) ? true : false;
            IsChillerErrorCirculatingFluidDischargeTempRise = (((monitorItem.AlamSt1 >> 2) & 0x0001) > 0) ? true : false;
            IsChillerErrorCirculatingFluidDischargeTemp = (((monitorItem.AlamSt1 >> 3) & 0x0001) > 0) ? true : false;
            IsChillerErrorHighCirculatingFluidReturnTemp = (((monitorItem.AlamSt1 >> 4) & 0x0001) > 0) ? true : false;
            IsChillerErrorHighCirculatingFluidDischargePressure = (((monitorItem.AlamSt1 >> 5) & 0x0001) > 0) ? true : false;
            IsChillerErrorAbnormalPumpOperation = (((monitorItem.AlamSt1 >> 6) & 0x0001) > 0) ? true : false;
            IsChillerErrorCirculatingFluidDischargePressureRise = (((monitorItem.AlamSt1 >> 7) & 0x0001) > 0) ? true : false;
            IsChillerErrorCirculatingFluidDischargePressureDrop = (((monitorItem.AlamSt1 >> 8) & 0x0001) > 0) ? true : false;
            IsChillerErrorHighCompressorIntakeTemp = (((monitorItem.AlamSt1 >> 9) & 0x0001) > 0) ? true : false;
            IsChillerErrorLowCompressorIntakeTemp = (((monitorItem.AlamSt1 >> 10) & 0x0001) > 0) ? true : false;
            IsChillerErrorLowSuperHeatTemperature = (((monitorItem.AlamSt1 >> 11) & 0x0001) > 0) ? true : false;
            IsChillerErrorHighCompressorDischargePressure = (((monitorItem.AlamSt1 >> 12) & 0x0001) > 0) ? true : false;
            IsChillerErrorUnUsed = (((monitorItem.AlamSt1 >> 13) & 0x0001) > 0) ? true : false;
            IsChillerErrorRefrigerantCircuitPressureHighPressureSideDrop = (((monitorItem.AlamSt1 >> 14) & 0x0001) > 0) ? true : false;
            IsChillerErrorRefrigerantCircuitPressureLowPressureSideRise = (((monitorItem.AlamSt1 >> 15) & 0x0001) > 0) ? true : false;

            // AlamSt2 is decoded the same way. For example, 0x0006 sets bit 1, CompressorOverload,
            // and bit 2, CommunicationError.
            IsChillerErrorRefrigerantCircuitPressureLowPressureSideDrop = (((monitorItem.AlamSt2 >> 0) & 0x0001) > 0) ? true : false;
            IsChillerErrorCompressorOverload = (((monitorItem.AlamSt2 >> 1) & 0x0001) > 0) ? true : false;
            IsChillerErrorCommunicationError = (((monitorItem.AlamSt2 >> 2) & 0x0001) > 0) ? true : false;
            IsChillerErrorMemoryError = (((monitorItem.AlamSt2 >> 3) & 0x0001) > 0) ? true : false;
            IsChillerErrorDCLineFuseCut = (((monitorItem.AlamSt2 >> 4) & 0x0001) > 0) ? true : false;
            IsChillerErrorCirculatingFluidDischargeTempSensorFailure = (((monitorItem.AlamSt2 >> 5) & 0x0001) > 0) ? true : false;
            IsChillerErrorCirculatingFluidReturnTempSensorFailure = (((monitorItem.AlamSt2 >> 6) & 0x0001) > 0) ? true : false;
            IsChillerErrorCompressorIntakeTempSensorFailure = (((monitorItem.AlamSt2 >> 7) & 0x0001) > 0) ? true : false;
            IsChillerErrorCirculatingFluidDischargePressureSensorFailure = (((monitorItem.AlamSt2 >> 8) & 0x0001) > 0) ? true : false;
            IsChillerErrorCompressorDischargePressureSensorFailure = (((monitorItem.AlamSt2 >> 9) & 0x0001) > 0) ? true : false;
            IsChillerErrorCompressorIntakePressureSensorFailure = (((monitorItem.AlamSt2 >> 10) & 0x0001) > 0) ? true : false;
            IsChillerErrorMaintenanceOfPump = (((monitorItem.AlamSt2 >> 11) & 0x0001) > 0) ? true : false;
            IsChillerErrorMaintenanceOfFanMotor = (((monitorItem.AlamSt2 >> 12) & 0x0001) > 0) ? true : false;
            IsChillerErrorMaintenanceOfCompressor = (((monitorItem.AlamSt2 >> 13) & 0x0001) > 0) ? true : false;
            IsChillerErrorContactInput1SignalDetectionAlarm = (((monitorItem.AlamSt2 >> 14) & 0x0001) > 0) ? true : false;
            IsChillerErrorContactInput2SignalDetectionAlarm = (((monitorItem.AlamSt2 >> 15) & 0x0001) > 0) ? true : false;

            // AlamSt3 contributes four flags. For example, 0x0009 sets RefrigerantWaterLeakage
            // (bit 0) and ElectricResistivityConductivitySensorError (bit 3).
            IsChillerErrorRefrigerantWaterLeakage = (((monitorItem.AlamSt3 >> 0) & 0x0001) > 0) ? true : false;
            IsChillerErrorElectricResistivityConductivityLevelRise = (((monitorItem.AlamSt3 >> 1) & 0x0001) > 0) ? true : false;
            IsChillerErrorElectricResistivityConductivityLevelDrop = (((monitorItem.AlamSt3 >> 2) & 0x0001) > 0) ? true : false;
            IsChillerErrorElectricResistivityConductivitySensorError = (((monitorItem.AlamSt3 >> 3) & 0x0001) > 0) ? true : false;
        }

        /// <summary>
        /// Starts polling when the bool is true and stops it when false, so a hidden panel stops
        /// reading the device.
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
        /// Sends ChillerSetTemp, the user-entered value, not SettingTemp. SettingTemp changes only
        /// when a later tick reads TargetTemp from the device.
        /// </summary>
        private void ChillerChangeTemp(object obj)
        {
            _SmcChiller._SmcChiller.SetTargetTemp(ChillerSetTemp);
        }

        /// <summary>
        /// Requests run through SetRunStart(true). IsChillerStatusRun changes only when a later
        /// tick decodes bit 0 of Status1.
        /// </summary>
        private void ChillerOn(object obj)
        {
            _SmcChiller._SmcChiller.SetRunStart(true);
        }

        /// <summary>
        /// Makes the same call with false. The monitor timer keeps polling after the stop.
        /// </summary>
        private void ChillerOff(object obj)
        {
            _SmcChiller._SmcChiller.SetRunStart(false);
        }
    }
}
