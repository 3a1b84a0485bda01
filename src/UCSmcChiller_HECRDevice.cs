using System.Windows;
using System.Windows.Controls;

namespace AuroraChiller
{
    /// <summary>
    /// UCSmcChiller_HECRDevice.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCSmcChiller_HECRDevice : UserControl
    {
        /// <summary>
        /// Loads its XAML; its DataContext, the view model, comes from UCChiller's template.
        /// </summary>
        public UCSmcChiller_HECRDevice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the new visibility to the view model, so it polls only while shown.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (DataContext as UCSmcChiller_HECRDeviceViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }
    }
}
