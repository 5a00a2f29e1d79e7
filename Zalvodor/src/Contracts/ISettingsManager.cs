/*
 * The service settings (MEF export of SettingsManager).
 */
using System;
using System.Collections.Generic;

namespace Zalvodor.Contracts
{
    public interface ISettingsManager
    {
        event Action DataLoaded;
        event Action VolumeChange;
        void OnUserDesignatedDiskTypeChange(uint diskId, string diskGuid, List<string> guidList);
    }
}
