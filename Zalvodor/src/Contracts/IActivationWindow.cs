/*
 * The activation window shown before the shell when activation is required. Marker for the MEF export; callers cast to the view model.
 */
namespace Zalvodor.Contracts
{
    public interface IActivationWindow
    {
    }
}
