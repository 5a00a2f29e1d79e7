namespace Zalvodor.Views
{
    /// <summary>
    /// The icon a MessageDialog shows beside its message.
    /// </summary>
    public enum MessageDialogImage
    {
        None,
        Information,
        Warning,
        Error
    }
}
