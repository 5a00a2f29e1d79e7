namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for TotalThroughputDetailsView.xaml
    /// </summary>
    public partial class TotalThroughputDetailsView
    {
        public TotalThroughputDetailsView()
        {
            InitializeComponent();
        }
    }
}
