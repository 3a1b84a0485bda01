using Aurora.Api;
using Aurora.Api.Devices;
using Aurora.Api.Utils;
using PropertyTools.DataAnnotations;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace AuroraChiller
{
    public partial class UCSmcChiller_HRLDevice : UserControl
    {

        #region Variable
        #endregion

        #region Property
        #endregion

        #region Constructors
        /// <summary>
        /// Loads its XAML; its DataContext, the view model, comes from UCChiller's template.
        /// </summary>
        public UCSmcChiller_HRLDevice()
        {
            InitializeComponent();
        }
        #endregion

        #region Event
        /// <summary>
        /// Hands the new visibility to the view model, so it polls only while shown.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (DataContext as UCSmcChiller_HRLDeviceViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }
        #endregion
    }


}
