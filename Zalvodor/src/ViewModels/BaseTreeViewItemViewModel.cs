/*
 * Base for lazily loaded tree nodes. A node built with lazyLoad holds one shared placeholder child
 * until it is first expanded; then the placeholder is removed and the virtual LoadChildren adds
 * the real children. Expanding a node also expands every ancestor, and both state setters raise
 * PropertyChanged only when the value actually changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Zalvodor.ViewModels
{
    public class BaseTreeViewItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One shared sentinel, built by the private constructor, marks unloaded nodes in every
        /// tree; ChildrenNotLoaded compares against it by reference.
        /// </summary>
        static readonly BaseTreeViewItemViewModel EmptyChild = new BaseTreeViewItemViewModel();

        readonly BaseTreeViewItemViewModel _parent;
        readonly ObservableCollection<BaseTreeViewItemViewModel> _children;

        bool _isExpanded;
        bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseTreeViewItemViewModel Parent
        {
            get { return _parent; }
        }

        public ObservableCollection<BaseTreeViewItemViewModel> Children
        {
            get { return _children; }
        }

        public bool ChildrenNotLoaded
        {
            // True only when the placeholder is the sole child. A lazy node whose LoadChildren
            // adds nothing ends with an empty collection that counts as loaded.
            get { return Children.Count == 1 && Children[0] == EmptyChild; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && _parent != null)
                {
                    _parent.IsExpanded = true;
                }

                // Lazy load the child items, if necessary.
                if (ChildrenNotLoaded)
                {
                    Children.Clear();  // remove stub
                    LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        protected BaseTreeViewItemViewModel(BaseTreeViewItemViewModel parent, bool lazyLoad)
        {
            _parent = parent;
            _children = new ObservableCollection<BaseTreeViewItemViewModel>();

            if (lazyLoad)
                _children.Add(EmptyChild);
        }

        /// <summary>
        /// Used only for EmptyChild. It leaves _children null, so expanding the sentinel or reading
        /// its ChildrenNotLoaded would throw NullReferenceException.
        /// </summary>
        private BaseTreeViewItemViewModel()
        {
        }

        protected virtual void LoadChildren()
        {
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
