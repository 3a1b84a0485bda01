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
        /// Holds no logic of its own. Its DataContext comes from wherever it is placed.
        /// </summary>
        public UCSmcChiller_HECRDevice()
        {
            InitializeComponent();
        }
    }
}
