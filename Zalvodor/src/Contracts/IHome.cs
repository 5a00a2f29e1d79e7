/*
 * The home screen (system overview). Marker for the MEF export; callers cast to the view model.
 */
namespace Zalvodor.Contracts
{
    public interface IHome
    {
    }
}
