/*
 * Clicking the header image sends the shell back to its home page through the ShellViewModel held
 * in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zalvodor.ViewModels;

namespace Zalvodor.UserControls
{
    /// <summary>
    /// Interaction logic for ProductHeaderControl.xaml
    /// </summary>
    public partial class ProductHeaderControl
    {
        public ProductHeaderControl()
        {
            InitializeComponent();
        }

        private void Image_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            ShellViewModel vm = DataContext as ShellViewModel;
            // Any other DataContext, or none, makes the click do nothing.
            if(vm == null)
                return;

            vm.ShowHomePage();
        }
    }
}
