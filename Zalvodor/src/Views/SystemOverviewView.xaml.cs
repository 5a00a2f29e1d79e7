namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for SystemOverviewView.xaml
    /// </summary>
    public partial class SystemOverviewView
    {
        public SystemOverviewView()
        {
            InitializeComponent();
        }
    }
}
