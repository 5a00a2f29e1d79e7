namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for IosPerGigDetailsView.xaml
    /// </summary>
    public partial class IosPerGigDetailsView
    {
        public IosPerGigDetailsView()
        {
            InitializeComponent();
        }
    }
}
