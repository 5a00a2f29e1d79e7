namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for IoReponseTimeDetailsView.xaml
    /// </summary>
    public partial class IoReponseTimeDetailsView
    {
        public IoReponseTimeDetailsView()
        {
            InitializeComponent();
        }
    }
}
