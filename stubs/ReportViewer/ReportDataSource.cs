namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Part of the report viewer stand-in: a list of objects for the report's dataset of that name.
    /// </summary>
    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
