/*
 * A shared screen exported through MEF after a successful license key. Its OK action passes
 * control to the shell's activation step.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Zalvodor.Contracts;
using Zalvodor.Framework;

namespace Zalvodor.ViewModels
{
    [Export(typeof(ILicenseKeySuccess))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LicenseKeySuccessViewModel : DkScreen, ILicenseKeySuccess
    {
        public void OK()
        {
            Shell.ShowActivationFromLicenseProcess();
        }
    }
}
