using System;

namespace DkUserCtrl
{
    /// <summary>
    /// Names the volume an engine answer is about.
    /// </summary>
    public class VolumeEventArgs : EventArgs
    {
        public VolumeEventArgs(string volumeGuid)
        {
            VolumeGuid = volumeGuid;
        }

        public string VolumeGuid { get; private set; }
    }
}
