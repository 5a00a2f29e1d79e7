using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for LicenseKeySuccessView.xaml
    /// </summary>
    public partial class LicenseKeySuccessView : UserControl
    {
        public LicenseKeySuccessView()
        {
            InitializeComponent();
        }
    }
}
