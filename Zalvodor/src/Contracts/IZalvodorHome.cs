/*
 * The Zalvodor home screen (system overview dashboard). Marker for the MEF export; callers cast to the view model.
 */
namespace Zalvodor.Contracts
{
    public interface IZalvodorHome
    {
    }
}
