/*
 * A shared screen exported through MEF for a changed license key. Its OK action shuts down the
 * whole WPF application.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Zalvodor.Contracts;
using Zalvodor.Framework;

namespace Zalvodor.ViewModels
{
    [Export(typeof(ILicenseKeyChanged))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LicenseKeyChangedViewModel : DkScreen, ILicenseKeyChanged
    {
        public void OK()
        {
            Application.Current.Shutdown();
        }
    }
}
