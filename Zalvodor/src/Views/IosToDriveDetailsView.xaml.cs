namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for IosToDriveDetailsView.xaml
    /// </summary>
    public partial class IosToDriveDetailsView
    {
        public IosToDriveDetailsView()
        {
            InitializeComponent();
        }
    }
}
