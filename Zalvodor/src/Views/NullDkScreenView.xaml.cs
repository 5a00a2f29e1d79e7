using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for NullDkScreenView.xaml
    /// </summary>
    public partial class NullDkScreenView : UserControl
    {
        public NullDkScreenView()
        {
            InitializeComponent();
        }
    }
}
