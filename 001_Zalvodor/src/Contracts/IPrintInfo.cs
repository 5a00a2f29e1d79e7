/*
 * What a screen hands to saving and printing its report.
 */
namespace Zalvodor.Contracts
{
    public interface IPrintInfo
    {
        string ReportName { get; }
        string ReportSaveName { get; }
    }
}
