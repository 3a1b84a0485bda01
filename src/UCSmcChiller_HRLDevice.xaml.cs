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
        /// Empty panel; it only loads its XAML.
        /// </summary>
        public UCSmcChiller_HRLDevice()
        {
            InitializeComponent();
        }
        #endregion
    }


}
