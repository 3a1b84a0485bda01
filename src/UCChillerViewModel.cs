/*
 * Reads the chiller type from the device's config once, at construction, and stores the matching
 * device view model in SelectedViewModel. Setting that property raises PropertyChanged through
 * this class's own event.
 */
using Aurora;
using Aurora.Api;
using Aurora.View;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AuroraChiller
{
    /// <summary>
    /// Picks the device view model that matches the configured chiller type. The view chooses
    /// its template from the type of SelectedViewModel.
    /// </summary>
    public class UCChillerViewModel : NotifyPropertyChangedBase
    {
        private object _SelectedViewModel;
        public object SelectedViewModel
        {
            get { return _SelectedViewModel; }
            set
            {
                _SelectedViewModel = value;
                this.OnPropertyChanged();
            }
        }

        public UCChillerViewModel(IAuroraEnvironment aurora, string deviceId)
        {

            SmcChiller smcChiller = aurora.DeviceManager[deviceId] as SmcChiller;
            // SelectedViewModel stays null if the device is missing, is not an SmcChiller, or has
            // no config.
            if (smcChiller == null || smcChiller._Config == null) return;

            // Only HRL, HECR and HRS get a view model. Any other type falls to default and leaves
            // SelectedViewModel null.
            switch (smcChiller._Config.Type)
            {
                case eChillerType.HRL:
                    SelectedViewModel = new UCSmcChiller_HRLDeviceViewModel(aurora, deviceId);
                    break;
                case eChillerType.HECR:
                    SelectedViewModel = new UCSmcChiller_HECRDeviceViewModel(aurora, deviceId);
                    break;
                case eChillerType.HRS:
                    SelectedViewModel = new UCSmcChiller_HRSDeviceViewModel(aurora, deviceId);
                    break;
                default:
                    break;
            }
        }
        
        #region NotifyPropertyChanged 구현부
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot make the invocation hit null.
            var copyEvent = PropertyChanged;
            if (copyEvent != null)
            {
                copyEvent(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
