using System;

namespace DkUserCtrl
{
    /// <summary>
    /// Handler of the managers' "data updated" events.
    /// </summary>
    public delegate void UpdateEventHandler(object sender, EventArgs e);
}
