/*
 * Hosts a chiller panel: the constructor loads the XAML, builds a UCChillerViewModel for the given
 * device and makes it the DataContext, so bindings resolve against it.
 */
using Aurora;
using Aurora.Api;
using Aurora.Api.Manager;
using System.Windows;
using System.Windows.Controls;

namespace AuroraChiller
{
    /// <summary>
    /// UCChiller.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCChiller : UserControl
    {
        public UCChillerViewModel viewModel { get; private set; }

        public UCChiller(IAuroraEnvironment aurora, string deviceId)
        {
            InitializeComponent();

            viewModel = new UCChillerViewModel(aurora, deviceId);
            
            DataContext = viewModel;
        }
    }
}
