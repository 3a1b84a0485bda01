/*
 * View model for a maintenance panel that shows one row: the days left before the chiller's
 * coolant reaches WATER_TIME_MAX. The constructor looks up the chiller and its ChillerSetting by
 * id, copies the limits into the row and builds a 500 ms timer. A command from the view starts the
 * timer when the panel is shown and stops it when hidden. Each tick recomputes the row from the
 * device's last coolant change date.
 */
using Aurora;
using Aurora.Api;
using Aurora.Api.Devices;
using Aurora.View;
using AuroraChiller.SMC;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;

namespace AuroraChiller.SMC
{
    /// <summary>
    /// CurrentValue, MaxValue and the two warning levels raise a change notice only when the new
    /// value differs. Index, Name and Unit are plain properties that raise no notice.
    /// </summary>
    public class LaserManagement : NotifyPropertyChangedBase
    {
        public int Index { get; set; }
        public string Name { get; set; }

        private double currentValue;
        public double CurrentValue
        {
            get { return this.currentValue; }
            set
            {
                if (this.currentValue != value)
                {
                    this.currentValue = value;
                    this.NotifyPropertyChanged("CurrentValue");
                }
            }
        }

        private double maxValue;
        public double MaxValue
        {
            get { return this.maxValue; }
            set
            {
                if (this.maxValue != value)
                {
                    this.maxValue = value;
                    this.NotifyPropertyChanged("MaxValue");
                }
            }
        }
        
        private double warning1;
        public double Warning1
        {
            get { return this.warning1; }
            set
            {
                if (this.warning1 != value)
                {
                    this.warning1 = value;
                    this.NotifyPropertyChanged("Warning1");
                }
            }
        }

        private double warning2;
        public double Warning2
        {
            get { return this.warning2; }
            set
            {
                if (this.warning2 != value)
                {
                    this.warning2 = value;
                    this.NotifyPropertyChanged("Warning2");
                }
            }
        }

        public string Unit { get; set; }
    }

    public class UCLaserManagementMonitoringViewModel : NotifyPropertyChangedBase
    {
        #region Private attributes

        private readonly SmcChiller Chiller;
        private readonly ChillerSetting _ChillerSetting;

        #endregion
        
        #region Attributes & properties

        public ICommand CMD_VisibleChanged { get; }
                
        /// <summary>
        /// Holds a single row, which OnMonitoring reaches as index 0.
        /// </summary>
        public List<LaserManagement> LaserManagementList { get; }

        private readonly DispatcherTimer MonitorTimer;

        private int _ListSelectedIndexDegree;
        public int ListSelectedIndexDegree
        {
            get { return _ListSelectedIndexDegree; }
            set
            {
                this.SetProperty(ref this._ListSelectedIndexDegree, value, "ListSelectedIndexDegree");
            }
        }

        #endregion

        #region Constuctors

        /// <summary>
        /// The row's limits are copied from the setting only here, so later edits to the setting do
        /// not reach MaxValue or the warning levels.
        /// </summary>
        public UCLaserManagementMonitoringViewModel(IAuroraEnvironment aurora, string deviceId, string settingId)
        {
            this.Chiller = aurora.DeviceManager[deviceId] as SmcChiller;

            this.CMD_VisibleChanged = new DelegateCommand(VisibleChanged);

            LaserManagementList = new List<LaserManagement>();

            this._ChillerSetting = aurora.SettingEntry[settingId] as ChillerSetting;

            this.LaserManagementList.Add(new LaserManagement()
            {
                Index = this.Chiller.DeviceNo,
                Name = "칠러_1 교체 남은 시간",
                CurrentValue = 0.0,
                MaxValue = this._ChillerSetting.WATER_TIME_MAX,
                Warning1 = this._ChillerSetting.WATER_TIME_1,
                Warning2 = this._ChillerSetting.WATER_TIME_2,

                Unit = "Day"
            });

            this.MonitorTimer = new DispatcherTimer();
            this.MonitorTimer.Tick += OnMonitoring;
            // The timer is left stopped; only VisibleChanged starts it.
            this.MonitorTimer.Interval = TimeSpan.FromMilliseconds(500);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// DispatcherTimer raises Tick on the dispatcher thread that created it, so the row is
        /// updated directly. While the chiller is not activated, the last shown value stays.
        /// </summary>
        private void OnMonitoring(object sender, EventArgs e)
        {
            // While the device is activated, the row shows the days left before WATER_TIME_MAX
            // since the last coolant change, in whole days as LastCoolantRemainTime counts them.
            if(this.Chiller.IsActivated)
            {
                int diffTimeLastCoolant = (int)(DateTime.Now - this._ChillerSetting.GetChillerCurrentValue(this.Chiller.DeviceNo).CHILLER_LAST_COOLANT_CHANGED).TotalDays;
                // Example: with WATER_TIME_MAX at 90 and a change 30.7 days ago, the age truncates
                // to 30 and the row shows 60. Once the change is overdue, the value goes negative.
                this.LaserManagementList[0].CurrentValue = this._ChillerSetting.WATER_TIME_MAX - diffTimeLastCoolant;
            }
        }

        /// <summary>
        /// Expects the command parameter to be a bool: true starts the periodic refresh and false
        /// stops it.
        /// </summary>
        private void VisibleChanged(object obj)
        {
            if ((bool)obj)
            {
                this.MonitorTimer.Start();
            }
            else
            {
                this.MonitorTimer.Stop();
            }
        }

        #endregion
    }
}
