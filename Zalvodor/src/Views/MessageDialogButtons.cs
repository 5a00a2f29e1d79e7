namespace Zalvodor.Views
{
    /// <summary>
    /// The buttons a MessageDialog offers.
    /// </summary>
    public enum MessageDialogButtons
    {
        Ok,
        OkCancel,
        OkCopyToClipboard
    }
}
