/*
 * The What's New window shown on first start. Marker for the MEF export; callers cast to the view model.
 */
namespace Zalvodor.Contracts
{
    public interface IWhatsNewWindow
    {
    }
}
