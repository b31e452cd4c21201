using System.Collections.Generic;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Part of the report viewer stand-in: the report file and the data that fills it.
    /// </summary>
    public class LocalReport
    {
        public LocalReport()
        {
            DataSources = new List<ReportDataSource>();
        }

        public string ReportPath { get; set; }

        public List<ReportDataSource> DataSources { get; private set; }
    }
}
