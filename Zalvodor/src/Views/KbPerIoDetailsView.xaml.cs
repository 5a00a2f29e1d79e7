namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for KbPerIoDetailsView.xaml
    /// </summary>
    public partial class KbPerIoDetailsView
    {
        public KbPerIoDetailsView()
        {
            InitializeComponent();
        }
    }
}
