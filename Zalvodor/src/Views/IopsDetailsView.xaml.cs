namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for IopsDetailsView.xaml
    /// </summary>
    public partial class IopsDetailsView
    {
        public IopsDetailsView()
        {
            InitializeComponent();
        }
    }
}
