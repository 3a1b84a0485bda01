using System.Windows;
using System.Windows.Controls;
using Aurora;
using Aurora.Api;
using Aurora.Api.Devices;


namespace AuroraChiller
{
    /// <summary>
    /// UCSmcChiller_HRSDevice.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCSmcChiller_HRSDevice : UserControl
    {
        /// <summary>
        /// Loads its XAML; its DataContext, the view model, comes from UCChiller's template.
        /// </summary>
        public UCSmcChiller_HRSDevice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the new visibility to the view model, so it polls only while shown.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (DataContext as UCSmcChiller_HRSDeviceViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }
    }
}
