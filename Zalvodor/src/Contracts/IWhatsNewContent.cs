/*
 * The What's New screen inside the shell. Marker for the MEF export; callers cast to the view model.
 */
namespace Zalvodor.Contracts
{
    public interface IWhatsNewContent
    {
    }
}
