/*
 * Backs a file and folder picker for exclusion lists. FileSelectionViewModel builds a tree with
 * one FileBrowserNodeViewModel root per drive and keeps a list of chosen paths with no duplicates.
 * Expanding a node calls LoadChildren, which asks FileBrowser to request that directory's content
 * through ApiHelper. The reply arrives later as a static FileExclusionManager event; it is moved
 * to the UI thread and the manager's dirList becomes child nodes. FileBrowser's drive list and the
 * view model's Drives collection stay index-aligned, because drive adds and removes apply the
 * browser's returned index to the collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Zalvodor.Contracts;
using Zalvodor.Interop;
using Zalvodor.Properties;
using Zalvodor.Utils;
using Zalvodor.Framework;
using DkUserCtrl;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Owns the drive list and the single pending directory request, and every node created from a
    /// selection view model holds this same instance.
    /// </summary>
    public class FileBrowser : IFileSystemBrowser
    {
        /// <summary>
        /// AddDrive keeps this list in ascending case-insensitive order. GetDrives returns the list
        /// by reference, so sorting the returned list also reorders this field.
        /// </summary>
        private readonly List<string> _drives;
        /// <summary>
        /// Holds the node whose listing was requested last. Each request overwrites it, so an
        /// incoming listing is always attached to the most recent node.
        /// </summary>
        private FileBrowserNodeViewModel _viewModel;

        public FileBrowser(List<string> drives)
        {
            _drives = drives;
            // The handler runs through Execute.OnUIThread, so the observable Children collection
            // is changed on the UI thread.
            FileExclusionManager.OnUpdatedDirContentData += (object sender, System.EventArgs args) => Execute.OnUIThread(this.FileExclusionManager_OnUpdatedDirContentData);
        }
		
        private void FileExclusionManager_OnUpdatedDirContentData()
        {
            // Ignores a listing when nothing was requested or the owning selection is not active,
            // which leaves the tree of an inactive picker untouched.
            if (_viewModel == null || !_viewModel.FileSelection.IsActive)
                return;
            
            var dirList = FileExclusionManager.GetInstance().dirList;

            // Replaces the existing children rather than merging. Each entry's path joins its Name
            // to the parent path, so C:\Temp and log.txt give C:\Temp\log.txt, and bDir decides
            // folder or file.
            _viewModel.Children.Clear();
            foreach (var item in dirList)
            {
                var so = new FileSystemObject(item.bDir ? FileSystemObjectType.Folder : FileSystemObjectType.File, Path.Combine(_viewModel.FileSystemObject.FullPath, item.Name));
                _viewModel.Children.Add(new FileBrowserNodeViewModel(_viewModel.FileSelection, this, so, _viewModel));
            }
        }

        public List<string> GetDrives()
		{
            return _drives;
		}

        /// <summary>
        /// Returns before any result exists: only the path goes to ApiHelper, and the children
        /// appear when the update event fires. A null node is ignored and leaves the previous
        /// pending node in place.
        /// </summary>
        public void GetDirListingAsync(FileBrowserNodeViewModel viewModel)
        {
            if (viewModel == null)
                return;

            _viewModel = viewModel;
            ApiHelper.FileExclusionManager_RequestDirContent(_viewModel.FileSystemObject.FullPath);
        }

        /// <summary>
        /// Inserts the drive at its sorted position using ordinal case-insensitive comparison and
        /// returns its index, or -1 if an equal name is already present. With C:\ and E:\ in the
        /// list, d:\ stops at E:\ and is inserted at 1; a name greater than all falls through the
        /// loop and is appended at Count.
        /// </summary>
        internal int AddDrive(string drive)
        {
            int index = 0;
            for (; index < _drives.Count; index++)
            {
                if (String.Compare(_drives[index], drive, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return -1;
                }
                else if (String.Compare(_drives[index], drive, StringComparison.OrdinalIgnoreCase) > 0)
                {
                    _drives.Insert(index, drive);
                    break;
                }
            }
            // Index equals Count only when the loop ended without inserting. After an insert the
            // list has grown, so index is below Count.
            if (index == _drives.Count)
                _drives.Add(drive);

            return index;
        }

        /// <summary>
        /// IndexOf makes this match exact and case-sensitive, unlike AddDrive. It returns -1 when
        /// the drive is not found, and the caller then skips the view update.
        /// </summary>
        internal int RemoveDrive(string drive)
        {
            var index = _drives.IndexOf(drive);
            if (index >= 0)
                _drives.RemoveAt(index);
            return index;
        }
    }

    /// <summary>
    /// Represents one drive, folder or file in the tree, with its children requested on demand
    /// through the shared FileBrowser.
    /// </summary>
    public class FileBrowserNodeViewModel : BaseTreeViewItemViewModel
    {
        private readonly FileBrowser _api;
        private readonly FileSystemObject _fileSystemObject;
        public FileSelectionViewModel FileSelection { get; private set; }

        /// <summary>
        /// Drives and folders pass true to the base constructor and files pass false, decided by
        /// NodeType.
        /// </summary>
        public FileBrowserNodeViewModel(FileSelectionViewModel fileSelection, FileBrowser api, FileSystemObject item, FileBrowserNodeViewModel parent = null) :
            base(parent, (item.NodeType != FileSystemObjectType.File))
        {
            FileSelection = fileSelection;
            _api = api;
            _fileSystemObject = item;
        }

        public string DisplayName { get { return _fileSystemObject.DisplayName; } }
        public FileSystemObject FileSystemObject { get { return _fileSystemObject; } }
        public bool IsFile { get { return _fileSystemObject.NodeType == FileSystemObjectType.File; } }

        private bool IsDrive { get { return _fileSystemObject.NodeType == FileSystemObjectType.Drive; } }
        private bool IsFolder { get { return _fileSystemObject.NodeType == FileSystemObjectType.Folder; } }

        public BitmapSource NodeImage { get { return _fileSystemObject.NodeImage; } }

        /// <summary>
        /// Only starts the request. An exception thrown while starting it is shown to the user with
        /// the node's name instead of propagating.
        /// </summary>
        protected override void LoadChildren()
        {
            try
            {
                _api.GetDirListingAsync(this);
            }
            catch (Exception e)
            {
                ErrorHandler.ShowError(string.Format(Resources.Error_FailedToExpandDriveOrFolder, DisplayName, e.Message), null);
            }
        }

        /// <summary>
        /// Builds the accessibility text by choosing the drive, folder or file format string by
        /// NodeType and inserting DisplayName.
        /// </summary>
        public override string ToString()
        {
            string stringFormat = IsDrive ? Resources.FileBrowserNodeAccessibilityText_Drive :
                        IsFolder ? Resources.FileBrowserNodeAccessibilityText_Folder :
                        Resources.FileBrowserNodeAccessibilityText_File;
            return string.Format(stringFormat, DisplayName);
        }
    }

    /// <summary>
    /// Holds the drive roots and the chosen paths for one picker. _selectedItems is the visible
    /// list, and _fileSelectionMap indexes the same objects by upper-cased FullPath for duplicate
    /// checks; every method that changes one also changes the other.
    /// </summary>
    public class FileSelectionViewModel
    {
        private readonly ObservableCollection<FileBrowserNodeViewModel> _drives;
        private readonly ObservableCollection<FileSystemObject> _selectedItems;
        private readonly Dictionary<string, FileSystemObject> _fileSelectionMap;
        private readonly FileBrowser _browserAPI;

        /// <summary>
        /// FileBrowser checks this before applying a listing.
        /// </summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Set when a browsed node is newly added, on every removal call, and on every valid manual
        /// entry even when the path was already present; Load does not set it.
        /// </summary>
        public bool IsModified { get; set; }

        public ObservableCollection<FileBrowserNodeViewModel> Drives { get { return _drives; } }
        public ObservableCollection<FileSystemObject> FileSelections { get { return _selectedItems; } }
        public FileSelectionType UsageType { get; private set; }
        /// <summary>
        /// Manual path entry is offered only for the Exclude usage type.
        /// </summary>
        public bool CanDoManualEntry { get { return UsageType == FileSelectionType.Exclude; } }

        public FileSelectionViewModel(FileSelectionType usageType, FileBrowser browser)
        {
            _browserAPI = browser;
            UsageType = usageType;

            // GetDrives returns the browser's own list, so this sort reorders it in place and the
            // node collection built below starts index-aligned with it.
            var drives = _browserAPI.GetDrives(); 
            var drivesListItems = new List<FileBrowserNodeViewModel>(drives.Count);
            drives.Sort();

            foreach (var drive in drives)
            {
                FileBrowserNodeViewModel node = new FileBrowserNodeViewModel(this, _browserAPI, new FileSystemObject(FileSystemObjectType.Drive, drive));
                drivesListItems.Add(node);
            }

            _drives = new ObservableCollection<FileBrowserNodeViewModel>(drivesListItems);
            _fileSelectionMap = new Dictionary<string, FileSystemObject>();
            _selectedItems = new ObservableCollection<FileSystemObject>();
        }

        /// <summary>
        /// Adds a drive root at the index chosen by FileBrowser.AddDrive so both lists stay
        /// aligned. A duplicate returns -1 and adds nothing.
        /// </summary>
        public void AddDrive(string drive)
        {
            int index = _browserAPI.AddDrive(drive);
            if (index >= 0)
            {
                var node = new FileBrowserNodeViewModel(this, _browserAPI, new FileSystemObject(FileSystemObjectType.Drive, drive));
                _drives.Insert(index, node);
            }
        }

        /// <summary>
        /// Removes the drive node at the browser's index, then drops every selection whose path
        /// starts with the volume's drive letter id. The loop runs backwards so RemoveAt does not
        /// shift entries still to be checked.
        /// </summary>
        public void RemoveDrive(VolumeViewModel volume)
        {
            int index = _browserAPI.RemoveDrive(volume.Drive);
            if (index >= 0)
            {
                _drives.RemoveAt(index);
                for (var i = FileSelections.Count - 1; i >= 0; i--)
                {
                    var fs = FileSelections[i];
                    if (fs.FullPath.StartsWith(volume.GetVolumeDriveLetterId()))
                    {
                        FileSelections.RemoveAt(i);
                        // The map is keyed by the upper-cased path, so the same transform finds
                        // the entry.
                        _fileSelectionMap.Remove(fs.FullPath.ToUpper());
                    }
                }
            }
        }

        /// <summary>
        /// Adds a browsed node's object once per path regardless of letter case. A repeat leaves
        /// both collections and IsModified unchanged.
        /// </summary>
        public void AddFileSelection(FileBrowserNodeViewModel nodeItem)
        {
            string key = nodeItem.FileSystemObject.FullPath.ToUpper();
            if (!_fileSelectionMap.ContainsKey(key))
            {
                IsModified = true;
                _selectedItems.Add(nodeItem.FileSystemObject);
                _fileSelectionMap.Add(key, nodeItem.FileSystemObject);
            }
        }

        /// <summary>
        /// Returns the deepest node already in the tree whose path is a prefix of the given path,
        /// starting from the first matching drive, or null if no drive matches. Only existing
        /// Children are searched and nothing is loaded, so the result may be an ancestor of the
        /// target.
        /// </summary>
        public FileBrowserNodeViewModel Find(string path)
        {
            FileBrowserNodeViewModel found = null;

            foreach (var drive in _drives)
            {
                if (path.StartsWith(drive.FileSystemObject.FullPath))
                {
                    found = drive;
                    this.Find(drive, path, ref found);
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Recursive step: it descends into the first child whose FullPath prefixes the path and
        /// updates foundNode. When no child matches, foundNode keeps the parent.
        /// </summary>
        public void Find(FileBrowserNodeViewModel parent, string path, ref FileBrowserNodeViewModel foundNode)
        {
            foreach (FileBrowserNodeViewModel item in parent.Children.OfType<FileBrowserNodeViewModel>())
            {
                if (path.StartsWith(item.FileSystemObject.FullPath))
                {
                    foundNode = item;
                    this.Find(item, path, ref foundNode);
                    break;
                }
            }
        }

        /// <summary>
        /// Validates a typed path, then stores it as a folder if it ends with a backslash and as a
        /// file otherwise. A bare drive such as D: becomes D:\ first.
        /// </summary>
        public void AddManualFileSelection(string path)
        {
            if (path.Length == 0)
            {
                ErrorHandler.ShowWarning(Resources.NoPathMessage, Resources.InvalidPathHeading);
                return;
            }
            if (!ErrorHandler.IsValidFileExclusionPath(path))
            {
                ErrorHandler.ShowWarning(Resources.InvalidPathMessage, Resources.InvalidPathHeading);
                return;
            }

            IsModified = true;

            if (path.Length == 2 && path[1] == ':')
                path += "\\";

            string pathCapsKey = path.ToUpper();
            // Builds the other spelling of the same path, with or without the trailing backslash,
            // so C:\TEMP\ also blocks C:\TEMP and the reverse. Only the first spelling is stored
            // as a key.
            var pathCapsKey2 = pathCapsKey.EndsWith("\\") ? pathCapsKey.Substring(0, pathCapsKey.Length - 1) : pathCapsKey + "\\";
            if (!_fileSelectionMap.ContainsKey(pathCapsKey) && !_fileSelectionMap.ContainsKey(pathCapsKey2))
            {
                var endsWithDirSep = path.EndsWith("\\");
                FileSystemObjectType fsType = endsWithDirSep ? FileSystemObjectType.Folder : FileSystemObjectType.File;

                var fso = new FileSystemObject(fsType, path);
                _selectedItems.Add(fso);
                _fileSelectionMap.Add(pathCapsKey, fso);
            }
        }

        /// <summary>
        /// Finds each entry through the map by upper-cased path, so the stored object is removed
        /// from the list even if the passed object is a different instance. Paths not present are
        /// skipped.
        /// </summary>
        public void RemoveFileSelections(IEnumerable removeList)
        {
            IsModified = true;

            FileSystemObject removed;
            foreach (var item in removeList)
            {
                var selection = item as FileSystemObject;
                if (_fileSelectionMap.TryGetValue(selection.FullPath.ToUpper(), out removed))
                {
                    _fileSelectionMap.Remove(removed.FullPath.ToUpper());
                    _selectedItems.Remove(removed);
                }
            }
        }

        /// <summary>
        /// Replaces both collections with the given objects without setting IsModified. The foreach
        /// casts each item to FileSystemObject. The indexer assignment keeps a repeated path from
        /// throwing, and the later object wins in the map.
        /// </summary>
        public void Load(IEnumerable list)
        {
            _selectedItems.Clear();
            _fileSelectionMap.Clear();
            foreach (FileSystemObject fso in list)
            {
                _selectedItems.Add(fso);
                _fileSelectionMap[fso.FullPath.ToUpper()] = fso;
            }
        }

    }

    /// <summary>
    /// Path record used both as tree item data and as a selection entry.
    /// </summary>
    public class FileSystemObject
    {
        private readonly List<FileSystemObject> _children = new List<FileSystemObject>();
        public FileSystemObjectType NodeType { get; set; }
        public string DisplayName { get; set; }
        public string FullPath { get; set; }
        public IList<FileSystemObject> Children { get { return _children; } }

        /// <summary>
        /// Derives DisplayName once from the path: a drive shows in parentheses, as (C:\); a folder
        /// shows the text after its last separator, so C:\Users\Docs gives Docs; a file uses
        /// Path.GetFileName. Later changes to FullPath do not update it.
        /// </summary>
        public FileSystemObject(FileSystemObjectType type, string path)
        {
            this.NodeType = type;
            this.FullPath = path;
            if (type == FileSystemObjectType.Drive)
                this.DisplayName = '(' + path + ')';
            else if(type == FileSystemObjectType.Folder)
                this.DisplayName = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            else
                this.DisplayName = Path.GetFileName(path);
        }

        public override string ToString()
        {
            return FullPath;
        }

        /// <summary>
        /// Shared by all instances and keyed by the extension exactly as returned, so .TXT and .txt
        /// are cached separately. It gains one icon per new extension and is never cleared.
        /// </summary>
        static readonly Dictionary<string, BitmapSource> imageCache = new Dictionary<string, BitmapSource>(20);

        public static readonly BitmapSource DriveImageSource = WinApiNativeMethods.ConvertToBitmapSource(Resources.Drive_16x16);
        public static readonly BitmapSource FolderImageSource = WinApiNativeMethods.ConvertToBitmapSource(Resources.FolderOpen_16x16);
        public static readonly BitmapSource BlankDocumentImageSource = WinApiNativeMethods.ConvertToBitmapSource(Resources.BlankDocument_16x16);

        /// <summary>
        /// Drives and folders share fixed icons, and a file without an extension gets the blank
        /// document icon. Other files take the icon for their extension from the cache, loading and
        /// caching it on first use.
        /// </summary>
        public BitmapSource NodeImage
        {
            get
            {
                BitmapSource bitmapSource = null;
                if (this.NodeType == FileSystemObjectType.Drive)
                {
                    bitmapSource = DriveImageSource;
                }
                else if(this.NodeType == FileSystemObjectType.Folder)
                {
                    bitmapSource = FolderImageSource;
                }
                else
                {
                    var extension = Path.GetExtension(this.FullPath);
                    if (string.IsNullOrEmpty(extension))
                    {
                        bitmapSource = BlankDocumentImageSource;
                    }
                    else if (!imageCache.TryGetValue(extension, out bitmapSource))
                    {
                        bitmapSource = WinApiNativeMethods.GetSmallImageSourceForExtension(extension);
                        imageCache.Add(extension, bitmapSource);
                    }
                }

                return bitmapSource;
            }
        }
    }
}
