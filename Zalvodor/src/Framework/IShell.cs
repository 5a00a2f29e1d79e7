/*
 * The main window's view model (MEF export of ShellViewModel).
 */
namespace Zalvodor.Framework
{
    public interface IShell
    {
        bool CanClose();
    }
}
