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
        /// Device view with no content of its own.
        /// </summary>
        public UCSmcChiller_HRSDevice()
        {
            InitializeComponent();
        }
    }
}
