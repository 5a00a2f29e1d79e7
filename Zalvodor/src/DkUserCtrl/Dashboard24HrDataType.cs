/*
 * Numbers the dashboard's 24-hour series from 1. Each kids… name is an alias that shares its value
 * with a _24HR… name. Enum.ToString on an aliased value may return either name, so compare by
 * value, not by text.
 */
namespace DkUserCtrl
{
    /// <summary>
    /// The series of the dashboard's 24 hour graphs (the view names them kids24Hr...).
    /// </summary>
    public enum Dashboard24HrDataType
    {
        _24HR_TOTAL_IO_ELIM_COUNT = 1,
        _24HR_READ_IO_PCT,
        _24HR_READ_IO_ELIM_COUNT,
        _24HR_WRITE_IO_PCT,
        _24HR_WRITE_IO_ELIM_COUNT,
        /// <summary>
        /// Only AVAIL_MEM_GB (6) and USED_MEM_GB (7) have no kids… alias.
        /// </summary>
        _24HR_AVAIL_MEM_GB,
        _24HR_USED_MEM_GB,
        _24HR_FRAG_PREVENTED,
        _24HR_POCT_READ,
        _24HR_IORT,
        _24HR_THROUGHPUT_GB,
        _24HR_THROUGHPUT_MB,
        _24HR_CACHE_HIT_SIZE_GB,
        _24HR_IOPS,
        _24HR_IOSAVED_SEC,
        /// <summary>
        /// This is one past the last series, 16, so it works as an exclusive loop bound over the 15
        /// series numbered 1 to 15.
        /// </summary>
        kidsMaxDataTypeForGraph,

        kids24HrTotalIOEliminated = _24HR_TOTAL_IO_ELIM_COUNT,
        kids24HrPctReadIOEliminated = _24HR_READ_IO_PCT,
        kids24HrReadIOEliminated = _24HR_READ_IO_ELIM_COUNT,
        kids24HrPctWriteIOEliminated = _24HR_WRITE_IO_PCT,
        kids24HrWriteIOEliminated = _24HR_WRITE_IO_ELIM_COUNT,
        kids24HrDataSatisfiedFromCache = _24HR_CACHE_HIT_SIZE_GB,
        kids24HrReadWritePct = _24HR_POCT_READ,
        kids24HrIORespTime = _24HR_IORT,
        kids24HrDailyGBTotal = _24HR_THROUGHPUT_GB,
        kids24HrThroughput = _24HR_THROUGHPUT_MB,
        kids24HrFragPreventedByIW = _24HR_FRAG_PREVENTED,
        kids24HrIOPerSecond = _24HR_IOPS,
        kids24HrIOOpDurationReduced = _24HR_IOSAVED_SEC,
    }
}
