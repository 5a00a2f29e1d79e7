/*
 * A screen the conductor activates: activation state, view-loaded flag, its child screen and closing.
 */
namespace Zalvodor.Framework
{
    public interface IScreen
    {
        bool IsActive { get; set; }
        bool IsViewLoaded { get; set; }
        IChildScreen ChildScreen { get; }
        void Activate();
        void AfterActivate();
        void OnReactivation();
        bool CanClose();
    }
}
