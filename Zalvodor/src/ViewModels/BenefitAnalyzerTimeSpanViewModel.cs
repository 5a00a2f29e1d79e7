/*
 * Holds the three phase timestamps of a benefit analysis and formats each for display, with
 * DateTime.MinValue marking a phase that has no data.
 */
using System;
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    public class BenefitAnalyzerTimeSpanViewModel
    {
        public DateTime AnalysisPhase;
        public DateTime ImprovementPhase;
        public DateTime PostAnalysis;

        public string AnalysisPhaseString
        {
            // MinValue gives the no-data resource text; any other value uses DateTime.ToString in
            // the current culture's default format.
            get { return AnalysisPhase == DateTime.MinValue ? Resources.Common_NoData : AnalysisPhase.ToString(); }
        }
        public string ImprovementPhaseString
        {
            get { return ImprovementPhase == DateTime.MinValue ? Resources.Common_NoData : ImprovementPhase.ToString(); }
        }

        public string PostAnalysisString
        {
            get { return PostAnalysis == DateTime.MinValue ? Resources.Common_NoData : PostAnalysis.ToString(); }
        }
        
        public BenefitAnalyzerTimeSpanViewModel(DateTime ap, DateTime ip, DateTime pa)
        {
            AnalysisPhase = ap;
            ImprovementPhase = ip;
            PostAnalysis = pa;
        }
    }
}
