/*
 * What a screen hands to saving and printing its report.
 */
using System.Collections.Generic;
using Microsoft.Reporting.WinForms;

namespace Zalvodor.Contracts
{
    public interface IPrintInfo
    {
        string ReportName { get; }
        string ReportSaveName { get; }
        List<ReportDataSource> ReportDataSources { get; }
        List<ReportParameter> ReportParameters { get; }
    }
}
