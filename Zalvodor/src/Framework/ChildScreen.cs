/*
 * Base view model for a child screen that holds a reference to its parent screen.
 */
namespace Zalvodor.Framework
{
    public class ChildScreen : ViewModelBase, IChildScreen
    {
        public IScreen ParentScreen { get; set; }

        public ChildScreen(IScreen parentScreen)
        {
            ParentScreen = parentScreen;
        }
    }
}
