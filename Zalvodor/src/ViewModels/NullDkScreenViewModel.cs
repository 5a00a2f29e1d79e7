/*
 * A screen with no members of its own, so all of its behavior comes from DkScreen.
 */
using System.ComponentModel.Composition;
using Zalvodor.Framework;

namespace Zalvodor.ViewModels
{
    public class NullDkScreenViewModel : DkScreen
    {
       
    }
}
