/*
 * Drives a monitoring panel for one chiller looked up by device id. A one-second DispatcherTimer,
 * started and stopped by the view's visibility command, polls the device, copies the set and
 * current temperature, and splits two alarm words into 32 bound flags. Each tick also reads the
 * chiller setting and turns the days since the last coolant change and the last main body change
 * into remaining days, a warning colour and a bar width. That width is scaled to the panel width
 * the view reports through two width commands. The running flag is set only from device activate
 * and deactivate events. The timer and both event subscriptions run their handlers on the
 * dispatcher thread.
 */
using AuroraChiller;
using AuroraChiller.SMC;
using Aurora;
using Aurora.View;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Media;
using System.Windows.Threading;

namespace Scriber.Views.Devices
{
    /// <summary>
    /// stage 등과는 연결되지 야나도록 함
    /// </summary>
    public class UCChillerMonitoringViewModel : NotifyPropertyChangedBase
    {
        #region View Binding Values
        //                      Chiller 동작 상태 
        private bool _IsRunningChiller;

        // 온도 관련 ( E-Chiller )
        private double _TargetTemperature;
        /// <summary>
        /// Both temperatures are overwritten on each polled tick where the device items match one
        /// of the three known item types; otherwise they keep their last value.
        /// </summary>
        private double _CurrentTemperature;

        /// <summary>
        /// Only HRL item sets write this, so after switching to another model it keeps whatever the
        /// last HRL reading left.
        /// </summary>
        private AuroraChiller.eTemperatureStatus _TemperatureStatus;

        // Filter Remaintime
        private int _LastCoolantRemainTime;
        /// <summary>
        /// Remaining days can go negative: it is the maximum days minus elapsed days, with no lower
        /// clamp.
        /// </summary>
        private int _MainBodyRemainTime;

        // Filter remaintime Panel 크기에 맞게 연동
        private int _LastCoolantActualWidth;
        /// <summary>
        /// ActualWidth is the panel's pixel width as reported by the view; RecWidth is the filled
        /// part derived from it on the next tick. Until the first width command arrives,
        /// ActualWidth is 0 and so is RecWidth.
        /// </summary>
        private int _LastCoolantRecWidth;
        private SolidColorBrush _LastCoolantColor;

        private int _MainBodyActualWidth;
        private int _MainBodyRecWidth;
        private SolidColorBrush _MainBodyColor;

        //                      SMC Alarm Display ( E-Chiller )
        //          한글 일본어등의 Resource 업데이트를 위해 호환이 쉽도록 이름 정리
        //          변수명 AlarmCategory ( 1 ~ 2 )

        private bool _Alarm1St1;
        private bool _Alarm1St2;
        private bool _Alarm1St3;
        private bool _Alarm1St4;
        private bool _Alarm1St5;
        private bool _Alarm1St6;
        private bool _Alarm1St7;
        private bool _Alarm1St8;
        private bool _Alarm1St9;
        private bool _Alarm1St10;
        private bool _Alarm1St11;
        private bool _Alarm1St12;
        private bool _Alarm1St13;
        private bool _Alarm1St14;
        private bool _Alarm1St15;
        private bool _Alarm1St16;
        private bool _Alarm2St1;
        private bool _Alarm2St2;
        private bool _Alarm2St3;
        private bool _Alarm2St4;
        private bool _Alarm2St5;
        private bool _Alarm2St6;
        private bool _Alarm2St7;
        private bool _Alarm2St8;
        private bool _Alarm2St9;
        private bool _Alarm2St10;
        private bool _Alarm2St11;
        private bool _Alarm2St12;
        private bool _Alarm2St13;
        private bool _Alarm2St14;
        private bool _Alarm2St15;
        private bool _Alarm2St16;

        /// <summary>
        /// Not touched by OnMonitoring; only activation events and UpdateLanguage assign it, so a
        /// connection drop between activation events is not reflected here.
        /// </summary>
        public bool IsRunningChiller
        {
            get { return _IsRunningChiller; }
            set
            {
                SetProperty(ref _IsRunningChiller, value);
            }
        }
        public double TargetTemperature
        {
            get { return _TargetTemperature; }
            set
            {
                SetProperty(ref _TargetTemperature, value);
            }
        }
        public double CurrentTemperature
        {
            get { return _CurrentTemperature; }
            set
            {
                SetProperty(ref _CurrentTemperature, value);
            }
        }

        public AuroraChiller.eTemperatureStatus TemperatureStatus
        {
            get { return _TemperatureStatus; }
            set
            {
                SetProperty(ref _TemperatureStatus, value);
            }
        }

        public int LastCoolantRemainTime
        {
            get { return _LastCoolantRemainTime; }
            set
            {
                SetProperty(ref _LastCoolantRemainTime, value);
            }
        }
        public int MainBodyRemainTime
        {
            get { return _MainBodyRemainTime; }
            set
            {
                SetProperty(ref _MainBodyRemainTime, value);
            }
        }

        public int LastCoolantActualWidth
        {
            get { return _LastCoolantActualWidth; }
            set
            {
                SetProperty(ref _LastCoolantActualWidth, value);
            }
        }
        public int LastCoolantRecWidth
        {
            get { return _LastCoolantRecWidth; }
            set
            {
                SetProperty(ref _LastCoolantRecWidth, value);
            }
        }
        public SolidColorBrush LastCoolantColor
        {
            get { return _LastCoolantColor; }
            set
            {
                SetProperty(ref _LastCoolantColor, value);
            }
        }

        public int MainBodyActualWidth
        {
            get { return _MainBodyActualWidth; }
            set
            {
                SetProperty(ref _MainBodyActualWidth, value);
            }
        }
        public int MainBodyRecWidth
        {
            get { return _MainBodyRecWidth; }
            set
            {
                SetProperty(ref _MainBodyRecWidth, value);
            }
        }
        public SolidColorBrush MainBodyColor
        {
            get { return _MainBodyColor; }
            set
            {
                SetProperty(ref _MainBodyColor, value);
            }
        }

        public bool Alarm1St1
        {
            get { return _Alarm1St1; }
            set { SetProperty(ref _Alarm1St1, value); }
        }
        public bool Alarm1St2
        {
            get { return _Alarm1St2; }
            set { SetProperty(ref _Alarm1St2, value); }
        }
        public bool Alarm1St3
        {
            get { return _Alarm1St3; }
            set { SetProperty(ref _Alarm1St3, value); }
        }
        public bool Alarm1St4
        {
            get { return _Alarm1St4; }
            set { SetProperty(ref _Alarm1St4, value); }
        }
        public bool Alarm1St5
        {
            get { return _Alarm1St5; }
            set { SetProperty(ref _Alarm1St5, value); }
        }
        public bool Alarm1St6
        {
            get { return _Alarm1St6; }
            set { SetProperty(ref _Alarm1St6, value); }
        }
        public bool Alarm1St7
        {
            get { return _Alarm1St7; }
            set { SetProperty(ref _Alarm1St7, value); }
        }
        public bool Alarm1St8
        {
            get { return _Alarm1St8; }
            set { SetProperty(ref _Alarm1St8, value); }
        }
        public bool Alarm1St9
        {
            get { return _Alarm1St9; }
            set { SetProperty(ref _Alarm1St9, value); }
        }
        public bool Alarm1St10
        {
            get { return _Alarm1St10; }
            set { SetProperty(ref _Alarm1St10, value); }
        }
        public bool Alarm1St11
        {
            get { return _Alarm1St11; }
            set { SetProperty(ref _Alarm1St11, value); }
        }
        public bool Alarm1St12
        {
            get { return _Alarm1St12; }
            set { SetProperty(ref _Alarm1St12, value); }
        }
        public bool Alarm1St13
        {
            get { return _Alarm1St13; }
            set { SetProperty(ref _Alarm1St13, value); }
        }
        public bool Alarm1St14
        {
            get { return _Alarm1St14; }
            set { SetProperty(ref _Alarm1St14, value); }
        }
        public bool Alarm1St15
        {
            get { return _Alarm1St15; }
            set { SetProperty(ref _Alarm1St15, value); }
        }
        public bool Alarm1St16
        {
            get { return _Alarm1St16; }
            set { SetProperty(ref _Alarm1St16, value); }
        }
        public bool Alarm2St1
        {
            get { return _Alarm2St1; }
            set { SetProperty(ref _Alarm2St1, value); }
        }
        public bool Alarm2St2
        {
            get { return _Alarm2St2; }
            set { SetProperty(ref _Alarm2St2, value); }
        }
        public bool Alarm2St3
        {
            get { return _Alarm2St3; }
            set { SetProperty(ref _Alarm2St3, value); }
        }
        public bool Alarm2St4
        {
            get { return _Alarm2St4; }
            set { SetProperty(ref _Alarm2St4, value); }
        }
        public bool Alarm2St5
        {
            get { return _Alarm2St5; }
            set { SetProperty(ref _Alarm2St5, value); }
        }
        public bool Alarm2St6
        {
            get { return _Alarm2St6; }
            set { SetProperty(ref _Alarm2St6, value); }
        }
        public bool Alarm2St7
        {
            get { return _Alarm2St7; }
            set { SetProperty(ref _Alarm2St7, value); }
        }
        public bool Alarm2St8
        {
            get { return _Alarm2St8; }
            set { SetProperty(ref _Alarm2St8, value); }
        }
        public bool Alarm2St9
        {
            get { return _Alarm2St9; }
            set { SetProperty(ref _Alarm2St9, value); }
        }
        public bool Alarm2St10
        {
            get { return _Alarm2St10; }
            set { SetProperty(ref _Alarm2St10, value); }
        }
        public bool Alarm2St11
        {
            get { return _Alarm2St11; }
            set { SetProperty(ref _Alarm2St11, value); }
        }
        public bool Alarm2St12
        {
            get { return _Alarm2St12; }
            set { SetProperty(ref _Alarm2St12, value); }
        }
        public bool Alarm2St13
        {
            get { return _Alarm2St13; }
            set { SetProperty(ref _Alarm2St13, value); }
        }
        public bool Alarm2St14
        {
            get { return _Alarm2St14; }
            set { SetProperty(ref _Alarm2St14, value); }
        }
        public bool Alarm2St15
        {
            get { return _Alarm2St15; }
            set { SetProperty(ref _Alarm2St15, value); }
        }
        public bool Alarm2St16
        {
            get { return _Alarm2St16; }
            set { SetProperty(ref _Alarm2St16, value); }
        }

        //      CommandBinding 해주려면 초기화 해줘야함 null 이면 에러 발생

        //      UC 가 보여지거나 안보여질때 ( 탭으로 이동할 때 제일 많이 사용함 )
        public System.Windows.Input.ICommand CMD_VisibleChanged { get; }
        //      GridLastCoolant 의 사이즈로 자동으로 바인딩해줌.
        public System.Windows.Input.ICommand CMD_GridLastCoolantActualWidthChanged { get; }
        /// <summary>
        /// Each width command expects a boxed double from the view and stores it truncated to int,
        /// e.g. 212.7 becomes 212.
        /// </summary>
        public System.Windows.Input.ICommand CMD_GridMainBodyActualWidthChanged { get; }


        #endregion

        /// <summary>
        /// Used as the key into the chiller setting's per-device values, so the remaining-days
        /// figures belong to this device number.
        /// </summary>
        public int DeviceNo
        {
            get => _SmcChiller.DeviceNo;
        }

        #region Private Fields
        /// <summary>
        /// This timer is started and stopped by the visibility command; each tick runs
        /// OnMonitoring.
        /// </summary>
        private readonly DispatcherTimer MonitorTimer;
        readonly SmcChiller _SmcChiller;
        readonly IAuroraEnvironment _Aurora;
        /// <summary>
        /// Re-read from the setting entry on every tick in SetFilterRemainDate, so setting changes
        /// show up within one second while the panel is visible.
        /// </summary>
        private ChillerSetting _LaserManageSetting = null;
        #endregion
        #region Others

        //      Remain Date 관련 
        private readonly SolidColorBrush _LightGreen = new SolidColorBrush(System.Windows.Media.Colors.LightGreen); // Color Green      
        /// <summary>
        /// These four brushes are reused instances, so each tick assigns the same reference when
        /// the colour band has not changed.
        /// </summary>
        private readonly SolidColorBrush _Yellow = new SolidColorBrush(System.Windows.Media.Colors.Yellow);  // Color Yellow
        private readonly SolidColorBrush _Orange = new SolidColorBrush(System.Windows.Media.Colors.Orange); // Color Orange 
        private readonly SolidColorBrush _Red = new SolidColorBrush(System.Windows.Media.Colors.Red);    // Color Red

        private readonly string _DeviceId;
        private readonly string _SettingId;
        #endregion
        public UCChillerMonitoringViewModel(IAuroraEnvironment aurora, string deviceId, string settingId)
        {
            _Aurora = aurora;
            _DeviceId = deviceId;
       
            // The `as` cast yields null when the device with this id is not an SmcChiller.
            _SmcChiller = aurora.DeviceManager[_DeviceId] as SmcChiller;
            _SettingId = settingId;

            // 모니터 체크할때의 Timer 지정
            MonitorTimer = new DispatcherTimer();
            MonitorTimer.Tick += OnMonitoring;
            // The timer is created stopped; it only starts when the visibility command passes
            // true.
            MonitorTimer.Interval = TimeSpan.FromMilliseconds(1000); // 1sec
         
            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_GridLastCoolantActualWidthChanged = new DelegateCommand(GridLastCoolantActualWidthChanged);
            CMD_GridMainBodyActualWidthChanged = new DelegateCommand(GridMainBodyActualWidthChanged);

            // 언어 변경시 Event Trigger
            aurora.EventObservable.AsObservable("AURORA_SYS_LANGUAGE_CHANGED")
                .Select(msg => msg.Param.ToString().Split('-').First().ToLower()).ObserveOnDispatcher().Subscribe(lan =>
                {
                    // A parameter such as "ko-KR" arrives here as "ko", but UpdateLanguage does
                    // not use it.
                    UpdateLanguage(lan);
                });
            
            // Device Activated/Deactivated 시,
            aurora.EventObservable.AsObservable("AURORA_SYS_DEVICE_ACTIVATED").Merge(aurora.EventObservable.AsObservable("AURORA_SYS_DEVICE_DEACTIVATED"))
                .Select(msg => msg.Param as string).Where(x => x == deviceId).ObserveOnDispatcher().Subscribe(x =>
                {
                    // Activation and deactivation share this handler because it reads the device's
                    // current IsActivated state rather than which event fired.
                    OnDeviceActiveChanged( );
                });
            
        }
        //      Visible 체크 했을때
        private void VisibleChanged(object obj)
        {
            // The command parameter must be a boxed bool; polling and the remaining-days refresh
            // stop completely while the panel is hidden.
            bool isVisible = (bool)obj;

            if( isVisible)
                MonitorTimer.Start();
            else
                MonitorTimer.Stop();
        }

        private void UpdateLanguage(string lan)
        {
            // Flips the flag and flips it back, so it ends with its old value; the only effect is
            // two passes through SetProperty for IsRunningChiller.
            IsRunningChiller = !IsRunningChiller;
            IsRunningChiller = !IsRunningChiller;
        }

        private void GridLastCoolantActualWidthChanged(object obj)
        {
            // The unboxing cast needs exactly a double; a boxed int or float would throw here.
            double value = (double)obj;
            LastCoolantActualWidth = (int)value;
        }

        private void GridMainBodyActualWidthChanged(object obj)
        {
            double value = (double)obj;
            MainBodyActualWidth = (int)value;
        }
        
        private void OnDeviceActiveChanged ()
        {
            // A deactivated device is always shown as stopped. An activated one is shown as
            // running only while its driver reports a connection.
            if( _SmcChiller.IsActivated )
            {
                // 장비가 연결되어있는지 체크
                IsRunningChiller = _SmcChiller.GetConnected();         
            }
            else
            {
                IsRunningChiller = false;
            }
        }

        /// <summary>
        /// Refreshes the activated, not simulated chiller as the device view models do and copies
        /// the temperatures and alarm words of its model's items, then the remaining days.
        /// </summary>
        private void OnMonitoring(object sender, EventArgs e)
        {
            // Deactivated or simulated devices skip the device read entirely, leaving temperatures
            // and alarm flags at their last values, but remaining days are still refreshed below.
            if (_SmcChiller.IsActivated && !_SmcChiller.IsSimul)
            {
                // Updating before reading makes the returned items reflect this tick's poll
                // instead of the previous one.
                _SmcChiller._SmcChiller.UpdateMonitoringItems();
                var items = _SmcChiller._SmcChiller.GetMonitoringItems();
                // Starting both words at 0 means an unrecognised item type clears every alarm
                // flag.
                int alarm1 = 0;
                int alarm2 = 0;
                if (items is SmcChiller_HRLMonitoringItems hrlItems)
                {
                    TargetTemperature = hrlItems.TargetTempCH1;
                    CurrentTemperature = hrlItems.CurrentTempCH1;
                    TemperatureStatus = hrlItems.TempStatus;
                    alarm1 = hrlItems.AlamSt1;
                    alarm2 = hrlItems.AlamSt2;
                }
                else if (items is SmcChiller_HECRMonitoringItems hecrItems)
                {
                    TargetTemperature = hecrItems.TargetTemp;
                    // This model's internal temperature is what the panel shows as current
                    // temperature.
                    CurrentTemperature = hecrItems.InternalTemp;
                    alarm1 = hecrItems.AlamSt1;
                    alarm2 = hecrItems.AlamSt2;
                }
                else if (items is SmcChiller_HRSMonitoringItems hrsItems)
                {
                    TargetTemperature = hrsItems.TargetTemp;
                    CurrentTemperature = hrsItems.CurrentTemp;
                    alarm1 = hrsItems.AlamSt1;
                    alarm2 = hrsItems.AlamSt2;
                }

                // AlarmKStN is bit N-1 of alarm word K.
                Alarm1St1 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.LOW_LEVEL_TANK);
                Alarm1St2 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.OVER_TEMP1);
                Alarm1St3 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.OVER_TEMP2);
                Alarm1St4 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.OVER_TEMP3);
                Alarm1St5 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.OVER_TEMP4);
                Alarm1St6 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.ERR_PRESSURE1);
                Alarm1St7 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.ERR_PUMP);
                Alarm1St8 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.ERR_PRESSURE2);
                Alarm1St9 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.ERR_PRESSURE3);
                Alarm1St10 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.ERR_COMPRESSOR1);
                Alarm1St11 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.ERR_COMPRESSOR2);
                Alarm1St12 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.OVER_TEMP5);
                Alarm1St13 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.ERR_COMPRESSOR3);
                Alarm1St14 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.ERR_UNUSED1);
                Alarm1St15 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.ERR_PRESSURE4);
                Alarm1St16 = IsBitOn(alarm1, (int)eAlarmStatus1_Bit.ERR_PRESSURE5);
                Alarm2St1 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_PRESSURE);
                Alarm2St2 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.OVERLOAD);
                Alarm2St3 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_COMM);
                Alarm2St4 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_MEM);
                Alarm2St5 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_DC);
                Alarm2St6 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_SENSOR_TEMP1);
                Alarm2St7 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_SENSOR_TEMP2);
                Alarm2St8 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_SENSOR_COMPRESS1);
                Alarm2St9 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_SENSOR_PRESSURE1);
                Alarm2St10 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_SENSOR_PRESSURE2);
                Alarm2St11 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_SENSOR_COMPRESS2);
                Alarm2St12 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.MAINTENANCE_PUMP);
                Alarm2St13 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.MAINTENANCE_MOTOR);
                Alarm2St14 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.MAINTENANCE_COMPRESS);
                Alarm2St15 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_SIGNAL1);
                Alarm2St16 = IsBitOn(alarm2, (int)eAlarmStatus2_Bit.ERR_SIGNAL2);
            }

            SetFilterRemainDate();
        }

        private static bool IsBitOn(int word, int bit)
        {
            // Masks one bit and tests the result; for word 5 and bit 2, 5 & 4 is 4, so the flag is
            // on, while bit 1 gives 5 & 2 = 0.
            return (word & (1 << bit)) > 0;
        }

        // 유지보수 사용기간 표시
        private void SetFilterRemainDate()
        {
            _LaserManageSetting = _Aurora.SettingEntry[_SettingId] as ChillerSetting;
           
            // Last Coolant 
            var now = DateTime.Now;

            // TotalDays is truncated toward zero, so 29.9 elapsed days count as 29 and a day only
            // counts once it has fully passed.
            int diffTimeLastCoolant = (int)(now - _LaserManageSetting.GetChillerCurrentValue(_SmcChiller.DeviceNo).CHILLER_LAST_COOLANT_CHANGED).TotalDays;

            // For example, a maximum of 365 with 100 elapsed days shows 265.
            LastCoolantRemainTime = _LaserManageSetting.WATER_TIME_MAX - diffTimeLastCoolant;
            LastCoolantColor = SetRemainDayColor(diffTimeLastCoolant, _LaserManageSetting.WATER_TIME_1, _LaserManageSetting.WATER_TIME_2, _LaserManageSetting.WATER_TIME_MAX);
            // Uses the width stored by the last width command, not a live layout value.
            LastCoolantRecWidth = SetRemainDayWidth(diffTimeLastCoolant, _LaserManageSetting.WATER_TIME_MAX, LastCoolantActualWidth);

            // MainBody 
            int diffTimeMainBody = (int)(now - _LaserManageSetting.GetChillerCurrentValue(_SmcChiller.DeviceNo).CHILLER_MAIN_BODY_CHANGED).TotalDays;

            MainBodyRemainTime = _LaserManageSetting.CHILLER_TIME_MAX - diffTimeMainBody;
            MainBodyColor = SetRemainDayColor(diffTimeMainBody, _LaserManageSetting.CHILLER_TIME_1, _LaserManageSetting.CHILLER_TIME_2, _LaserManageSetting.CHILLER_TIME_MAX);
            MainBodyRecWidth = SetRemainDayWidth(diffTimeMainBody, _LaserManageSetting.CHILLER_TIME_MAX, MainBodyActualWidth);
        }

        /// <summary>
        /// Thresholds are checked from the highest down and each is a strict greater-than. With
        /// 300, 330 and 365, 340 days gives orange, 330 gives yellow, 366 gives red and 300 gives
        /// light green. The two warning limits are assumed to sit below the maximum.
        /// </summary>
        private SolidColorBrush SetRemainDayColor(int diffTime, int warningTime1, int warningTime2, int maxTime)
        {
            if (diffTime > maxTime)
                return _Red;

            if (diffTime > warningTime2)
                return _Orange;

            if (diffTime > warningTime1)
                return _Yellow;

            return _LightGreen;
        }

        /// <summary>
        /// Returns the part of actualWidth left for the remaining days. With 365 max, 73 elapsed
        /// and 200 pixels, 292 / 365 is 0.8, giving 160. Once past the maximum it returns the full
        /// width, which the red colour marks as expired.
        /// </summary>
        private int SetRemainDayWidth(int diffTime, int maxTime, int actualWidth)
        {
            if (diffTime > maxTime)
                return actualWidth;

            double diffPercent = (double)(maxTime - diffTime) / maxTime;
            return (int)(actualWidth * diffPercent);
        }
    }
}
