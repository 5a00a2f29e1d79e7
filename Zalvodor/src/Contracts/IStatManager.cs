/*
 * The engine statistics (MEF export of StatManager).
 */
using System;

namespace Zalvodor.Contracts
{
    public interface IStatManager
    {
        /// <summary>
        /// The events are parameterless Actions, so they only signal a change; handlers read the
        /// properties below to get values.
        /// </summary>
        event Action IntelliMemoryDataUpdated;
        event Action FragmentsHandledUpdate;
        event Action ResourcesUsedUpdate;
        event Action IoDataUpdate;
        /// <summary>
        /// Percentages as doubles; the interface itself sets no range on them.
        /// </summary>
        double ResourcesUsedByZalvodorPercent { get; }
        double ResourcesUsedByOthersPercent { get; }
        double ResourcesUsedByExternalPercent { get; }
        uint SystemReadWriteAccessTimeImprovement { get; }
    }
}
