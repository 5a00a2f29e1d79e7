/*
 * Opens view models in windows and dialogs and closes them.
 */
using System.Windows;

namespace Zalvodor.Framework
{
    public interface IWindowManager
    {
        Window ShowWindow(object rootModel, bool visible = true);
        bool ShowDialog(object viewModel);
        void CloseWindow(object viewModel);
    }
}
