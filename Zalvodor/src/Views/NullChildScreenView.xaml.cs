using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for NullChildScreenView.xaml
    /// </summary>
    public partial class NullChildScreenView : UserControl
    {
        public NullChildScreenView()
        {
            InitializeComponent();
        }
    }
}
