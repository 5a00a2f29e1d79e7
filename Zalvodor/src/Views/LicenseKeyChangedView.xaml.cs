using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for LicenseKeyChangedView.xaml
    /// </summary>
    public partial class LicenseKeyChangedView : UserControl
    {
        public LicenseKeyChangedView()
        {
            InitializeComponent();
        }
    }
}
