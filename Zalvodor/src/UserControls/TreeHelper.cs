using System.Windows.Controls;

namespace Zalvodor.UserControls
{
    /// <summary>
    /// Selects and focuses a given data item in a TreeView by searching its generated item
    /// containers depth-first. Only containers that WPF has already created are found, so items
    /// under collapsed or never-expanded nodes are not reached, and the method returns false for
    /// them.
    /// </summary>
    public static class TreeHelper
    {
        public static bool SetSelectedItem(this TreeView treeView, object item)
        {
            return SetSelected(treeView, item);
        }

        private static bool SetSelected(ItemsControl parent, object child)
        {
            if (parent == null || child == null)
                return false;

            // ContainerFromItem looks only at this level's direct items and returns null when the
            // item is not here or has no container yet.
            var childNode = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
            if (childNode != null)
            {
                childNode.Focus();
                // The assignment evaluates to true, so a successful selection ends the whole
                // recursion.
                return childNode.IsSelected = true;
            }

            if (parent.Items.Count > 0)
                foreach (object childItem in parent.Items)
                {
                    // Each child's TreeViewItem is itself an ItemsControl and is searched next.
                    // For example, for an item two levels down, the root lookup misses, the first
                    // branch containing it matches one level deeper, and true is returned upward.
                    // A child without a generated container is null and returns false at once.
                    var childControl = parent.ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl;
                    if (SetSelected(childControl, child)) 
                        return true;
                }

            return false;
        }
    }
}
