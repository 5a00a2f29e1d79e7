using System.Windows.Controls;

namespace Zalvodor.CustomControls
{
    /// <summary>
    /// The list view the screens use for their detail lists (SMART and SCSI details, telemetry rows).
    /// </summary>
    public class DKListView : ListView
    {
    }
}
