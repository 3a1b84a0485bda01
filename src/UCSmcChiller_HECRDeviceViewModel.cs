/*
 * Drives a WPF panel for an HECR chiller by looking the device up by id, polling it once a second
 * with a DispatcherTimer, and republishing the readings as bindable properties. On each tick the
 * device's monitoring items are refreshed and read back. The temperatures are copied over, and the
 * status and alarm words are split into one boolean per bit. Commands let the view send a new
 * target temperature, start or stop the run, and pause or resume polling when the panel's
 * visibility changes. All property writes go through SetProperty from the base class.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using Aurora.Api;
using Aurora.Api.Manager;
using Aurora.View;
using Aurora;

namespace AuroraChiller
{
    /// <summary>
    /// Keeps the device manager and chiller for its whole lifetime; apart from ChillerSetTemp, the
    /// display properties are written by OnMonitoring.
    /// </summary>
    public class UCSmcChiller_HECRDeviceViewModel : NotifyPropertyChangedBase
    {
        #region '화면에 표시할 변수 선언 

        private double _InternalTemp;
        public double InternalTemp { get => _InternalTemp; set => SetProperty(ref _InternalTemp, value); }
        private double _ExternalTemp;
        public double ExternalTemp { get => _ExternalTemp; set => SetProperty(ref _ExternalTemp, value); }
        private double _AverageTemp;
        public double AverageTemp { get => _AverageTemp; set => SetProperty(ref _AverageTemp, value); }
        /// <summary>
        /// Mirrors the device's TargetTemp and is overwritten on every tick that runs.
        /// </summary>
        private double _SettingTemp;
        public double SettingTemp { get => _SettingTemp; set => SetProperty(ref _SettingTemp, value); }
        private int _Status;
        public int Status { get => _Status; set => SetProperty(ref _Status, value); }
        /// <summary>
        /// Holds the target that ChillerChangeTemp sends; the monitoring tick never writes it, so a
        /// value placed here stays until it is sent or replaced.
        /// </summary>
        private double _ChillerSetTemp;
        public double ChillerSetTemp { get => _ChillerSetTemp; set => SetProperty(ref _ChillerSetTemp, value); }
        private bool _IsChillerStatusRun;
        public bool IsChillerStatusRun { get => _IsChillerStatusRun; set => SetProperty(ref _IsChillerStatusRun, value); }
        private bool _IsChillerStatusHeavyAlarm;
        public bool IsChillerStatusHeavyAlarm { get => _IsChillerStatusHeavyAlarm; set => SetProperty(ref _IsChillerStatusHeavyAlarm, value); }
        private bool _IsChillerStatusLightAlarm;
        public bool IsChillerStatusLightAlarm { get => _IsChillerStatusLightAlarm; set => SetProperty(ref _IsChillerStatusLightAlarm, value); }
        private bool _IsChillerErrorSystemError1;
        public bool IsChillerErrorSystemError1 { get => _IsChillerErrorSystemError1; set => SetProperty(ref _IsChillerErrorSystemError1, value); }
        private bool _IsChillerErrorSystemError2;
        public bool IsChillerErrorSystemError2 { get => _IsChillerErrorSystemError2; set => SetProperty(ref _IsChillerErrorSystemError2, value); }
        private bool _IsChillerErrorBackupDataError;
        public bool IsChillerErrorBackupDataError { get => _IsChillerErrorBackupDataError; set => SetProperty(ref _IsChillerErrorBackupDataError, value); }
        private bool _IsChillerErrorDCpowersupplyfailure;
        public bool IsChillerErrorDCpowersupplyfailure { get => _IsChillerErrorDCpowersupplyfailure; set => SetProperty(ref _IsChillerErrorDCpowersupplyfailure, value); }
        private bool _IsChillerErrorInternalTemperatureSensorHighTemperatureFailure;
        public bool IsChillerErrorInternalTemperatureSensorHighTemperatureFailure { get => _IsChillerErrorInternalTemperatureSensorHighTemperatureFailure; set => SetProperty(ref _IsChillerErrorInternalTemperatureSensorHighTemperatureFailure, value); }
        private bool _IsChillerErrorInternalTemperatureSensorLowTemperatureFailure;
        public bool IsChillerErrorInternalTemperatureSensorLowTemperatureFailure { get => _IsChillerErrorInternalTemperatureSensorLowTemperatureFailure; set => SetProperty(ref _IsChillerErrorInternalTemperatureSensorLowTemperatureFailure, value); }
        private bool _IsChillerErrorThermostatAlarm;
        public bool IsChillerErrorThermostatAlarm { get => _IsChillerErrorThermostatAlarm; set => SetProperty(ref _IsChillerErrorThermostatAlarm, value); }
        private bool _IsChillerErrorAbnormalOutputAlarm;
        public bool IsChillerErrorAbnormalOutputAlarm { get => _IsChillerErrorAbnormalOutputAlarm; set => SetProperty(ref _IsChillerErrorAbnormalOutputAlarm, value); }
        private bool _IsChillerErrorLowCirculatingFlowRateAlarm;
        public bool IsChillerErrorLowCirculatingFlowRateAlarm { get => _IsChillerErrorLowCirculatingFlowRateAlarm; set => SetProperty(ref _IsChillerErrorLowCirculatingFlowRateAlarm, value); }
        private bool _IsChillerErrorInternalTemperatureSensorDisconnectionAlarm;
        public bool IsChillerErrorInternalTemperatureSensorDisconnectionAlarm { get => _IsChillerErrorInternalTemperatureSensorDisconnectionAlarm; set => SetProperty(ref _IsChillerErrorInternalTemperatureSensorDisconnectionAlarm, value); }
        private bool _IsChillerErrorExternalTemperatureSensorDisconnectionAlarm;
        public bool IsChillerErrorExternalTemperatureSensorDisconnectionAlarm { get => _IsChillerErrorExternalTemperatureSensorDisconnectionAlarm; set => SetProperty(ref _IsChillerErrorExternalTemperatureSensorDisconnectionAlarm, value); }
        private bool _IsChillerErrorAbnormalAutoTuningAlarm;
        public bool IsChillerErrorAbnormalAutoTuningAlarm { get => _IsChillerErrorAbnormalAutoTuningAlarm; set => SetProperty(ref _IsChillerErrorAbnormalAutoTuningAlarm, value); }
        private bool _IsChillerErrorLowFluidLevelAlarm;
        public bool IsChillerErrorLowFluidLevelAlarm { get => _IsChillerErrorLowFluidLevelAlarm; set => SetProperty(ref _IsChillerErrorLowFluidLevelAlarm, value); }
        
        /// <summary>
        /// These two warning flags come from bits 0x1000 and 0x2000 of AlamSt2.
        /// </summary>
        private bool _IsChillerErrorWRNTemperatureUpperLimit;
        public bool IsChillerErrorWRNTemperatureUpperLimit { get => _IsChillerErrorWRNTemperatureUpperLimit; set => SetProperty(ref _IsChillerErrorWRNTemperatureUpperLimit, value); }
        private bool _IsChillerErrorWRNTemperatureLowerLimit;
        public bool IsChillerErrorWRNTemperatureLowerLimit { get => _IsChillerErrorWRNTemperatureLowerLimit; set => SetProperty(ref _IsChillerErrorWRNTemperatureLowerLimit, value); }

        #endregion

        #region '사용 디바이스 선언

        readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Wrapper device; its inner _SmcChiller member is the object that is polled and commanded.
        /// </summary>
        readonly SmcChiller _SmcChiller;
        readonly SmcChillerConfig _Config;
        #endregion

        #region '버튼.콤보박스 이벤트 선언

        public ICommand CMD_ChillerChangeTemp { get; }
        public ICommand CMD_ChillerOn { get; }
        public ICommand CMD_ChillerOff { get; }

        #endregion
        /// <summary>
        /// Being a DispatcherTimer, it runs OnMonitoring on the dispatcher thread that created it,
        /// so the bound properties are set on that thread.
        /// </summary>
        public DispatcherTimer MonitorTimer { get; }

        #region '이벤트 연결
        public ICommand CMD_VisibleChanged { get; }
        #endregion

        /// <summary>
        /// deviceId must name a device that is an SmcChiller, because DeviceId is read from the
        /// cast result on the next line.
        /// </summary>
        public UCSmcChiller_HECRDeviceViewModel(IAuroraEnvironment aurora, string deviceId)
        {
            this._deviceManager = aurora.DeviceManager;
            this._SmcChiller = this._deviceManager[deviceId] as SmcChiller;
            this._Config = this._deviceManager.GetDeviceConfig(this._SmcChiller.DeviceId) as SmcChillerConfig;

            this.CMD_VisibleChanged = new DelegateCommand(this.VisibleChanged); 
            this.CMD_ChillerChangeTemp = new DelegateCommand(this.ChillerChangeTemp);
            this.CMD_ChillerOn = new DelegateCommand(this.ChillerOn);
            this.CMD_ChillerOff = new DelegateCommand(this.ChillerOff);

            this.MonitorTimer = new DispatcherTimer();
            this.MonitorTimer.Tick += this.OnMonitoring;

            // Polling starts at construction with a one second period; the first tick comes one
            // interval after Start, so the properties show their defaults until then.
            this.MonitorTimer.Interval = TimeSpan.FromMilliseconds(1000);
            this.MonitorTimer.Start();
            // The run indicator stays false until a tick reads the status word.
            this.IsChillerStatusRun = false;
        }

        private void OnMonitoring(object sender, EventArgs e)
        {
            // In simulation or while the device is not activated, the tick returns at once and the
            // panel keeps the last values it showed.
            if (this._SmcChiller.IsSimul || !this._SmcChiller.IsActivated)
                return;

            // The refresh must come before GetMonitoringItems so the values read belong to this
            // tick; the result is cast to the HECR item type.
            this._SmcChiller._SmcChiller.UpdateMonitoringItems();
            var tempMonitoringItems = this._SmcChiller._SmcChiller.GetMonitoringItems() as SmcChiller_HECRMonitoringItems;
            this.InternalTemp = tempMonitoringItems.InternalTemp;
            this.ExternalTemp = tempMonitoringItems.ExternalTemp;
            this.AverageTemp = tempMonitoringItems.AverageTemp;
            this.SettingTemp = tempMonitoringItems.TargetTemp;

            // Each flag is one bit of the status word: for Status = 5 (0x01 | 0x04), Run and
            // LightAlarm become true and HeavyAlarm false.
            this.IsChillerStatusRun = ((tempMonitoringItems.Status & 0x01) > 0) ? true : false;
            this.IsChillerStatusHeavyAlarm = ((tempMonitoringItems.Status & 0x02) > 0) ? true : false;
            this.IsChillerStatusLightAlarm = ((tempMonitoringItems.Status & 0x04) > 0) ? true : false;

            // AlamSt1 feeds the error flags through bits 0x02 to 0x08 and 0x0800 to 0x8000; its
            // other bits change no property here.
            this.IsChillerErrorSystemError1 = ((tempMonitoringItems.AlamSt1 & 0x02) > 0) ? true : false;
            this.IsChillerErrorSystemError2 = ((tempMonitoringItems.AlamSt1 & 0x04) > 0) ? true : false;
            this.IsChillerErrorBackupDataError = ((tempMonitoringItems.AlamSt1 & 0x08) > 0) ? true : false;
            
            this.IsChillerErrorDCpowersupplyfailure= ((tempMonitoringItems.AlamSt1 & 0x0800) > 0) ? true : false;
            this.IsChillerErrorInternalTemperatureSensorHighTemperatureFailure = ((tempMonitoringItems.AlamSt1 & 0x1000) > 0) ? true : false;
            this.IsChillerErrorInternalTemperatureSensorLowTemperatureFailure = ((tempMonitoringItems.AlamSt1 & 0x2000) > 0) ? true : false;
            this.IsChillerErrorThermostatAlarm = ((tempMonitoringItems.AlamSt1 & 0x4000) > 0) ? true : false;
            this.IsChillerErrorAbnormalOutputAlarm = ((tempMonitoringItems.AlamSt1 & 0x8000) > 0) ? true : false;
            // The rest come from AlamSt2 bits 0x01 to 0x10; for example, AlamSt2 = 0x1002 sets the
            // internal sensor disconnection flag and the upper limit warning.
            this.IsChillerErrorLowCirculatingFlowRateAlarm = ((tempMonitoringItems.AlamSt2 & 0x01) > 0) ? true : false;
            this.IsChillerErrorInternalTemperatureSensorDisconnectionAlarm = ((tempMonitoringItems.AlamSt2 & 0x02) > 0) ? true : false;
            this.IsChillerErrorExternalTemperatureSensorDisconnectionAlarm = ((tempMonitoringItems.AlamSt2 & 0x04) > 0) ? true : false;
            this.IsChillerErrorAbnormalAutoTuningAlarm = ((tempMonitoringItems.AlamSt2 & 0x08) > 0) ? true : false;
            this.IsChillerErrorLowFluidLevelAlarm = ((tempMonitoringItems.AlamSt2 & 0x10) > 0) ? true : false;
            this.IsChillerErrorWRNTemperatureUpperLimit = ((tempMonitoringItems.AlamSt2 & 0x1000) > 0) ? true : false;
            this.IsChillerErrorWRNTemperatureLowerLimit = ((tempMonitoringItems.AlamSt2 & 0x2000) > 0) ? true : false;

        }

        /// <summary>
        /// obj must be a boxed bool, or the cast throws; true resumes polling and false stops it,
        /// so a hidden panel makes no polling calls.
        /// </summary>
        private void VisibleChanged(object obj)
        {
            if (true == (bool)obj)
            {
                this.MonitorTimer.Start();
            }
            else
            {
                this.MonitorTimer.Stop();
            }
        }

        /// <summary>
        /// Sends the current ChillerSetTemp as it is, with no range check here.
        /// </summary>
        private void ChillerChangeTemp(object obj)
        {
            this._SmcChiller._SmcChiller.SetTargetTemp(this.ChillerSetTemp);
        }

        /// <summary>
        /// Both run commands call SetRunStart; the run indicator changes only when a later tick
        /// reads the status bit back.
        /// </summary>
        private void ChillerOn(object obj)
        {
            this._SmcChiller._SmcChiller.SetRunStart(true);
        }
        private void ChillerOff(object obj)
        {
            this._SmcChiller._SmcChiller.SetRunStart(false);
        }

    }
}
