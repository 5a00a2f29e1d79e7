/*
 * A child screen with no behavior of its own; it only passes its parent to the ChildScreen base.
 */
using Zalvodor.Framework;

namespace Zalvodor.ViewModels
{
    public class NullChildScreenViewModel : ChildScreen
    {
        public NullChildScreenViewModel(IScreen parent)
            : base(parent)
        {
        }

    }
}
