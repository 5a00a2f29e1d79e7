namespace Zalvodor.Views
{
    /// <summary>
    /// The button the user closed a MessageDialog with; closing the window any other way is Cancel.
    /// </summary>
    public enum MessageDialogResult
    {
        Ok,
        Cancel
    }
}
