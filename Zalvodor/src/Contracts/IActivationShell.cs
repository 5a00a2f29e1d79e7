/*
 * The window that hosts the activation screens (the shell or the activation window).
 */
namespace Zalvodor.Contracts
{
    public interface IActivationShell
    {
        void ShowActivation();
        void ShowActivationStatus();
        void ShowScreenAfterActivation(bool isCalledFromLicenseProcess);
        bool CanCloseActivationWindow();
        void CloseApplication();
    }
}
