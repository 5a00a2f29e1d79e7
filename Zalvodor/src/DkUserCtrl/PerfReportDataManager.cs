using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Requests of the performance report data.
    /// </summary>
    public class PerfReportDataManager
    {
        private const uint HANDLE_FRAG_RANGE_DAYS = 7;

        private static PerfReportDataManager _instance;

        public static PerfReportDataManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new PerfReportDataManager();
            }
            return _instance;
        }

        /// <summary>
        /// Asks the engine for the average time spent handling fragments over the past week.
        /// </summary>
        public uint RequestHandleFragAverageTime()
        {
            return RpcCommMgr.GetInstance().RequestHandleFragAverageTime(HANDLE_FRAG_RANGE_DAYS);
        }
    }
}
