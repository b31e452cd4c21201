using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Plain stand-in for Microsoft's WinForms report viewer, which no registry here serves. It
    /// does not lay out the report: RefreshReport reads the report file and shows each data source
    /// in a grid whose columns are the fields that the report declares for the dataset of that name.
    /// A report that can't be read shows its error instead.
    /// </summary>
    public class ReportViewer : UserControl
    {
        public ReportViewer()
        {
            LocalReport = new LocalReport();
        }

        public LocalReport LocalReport { get; private set; }

        public void RefreshReport()
        {
            Controls.Clear();
            var painel = new Panel() { Dock = DockStyle.Fill, AutoScroll = true };
            try
            {
                var relatorio = XDocument.Load(LocalReport.ReportPath);
                XNamespace ns = relatorio.Root.Name.Namespace;
                foreach (var fonte in LocalReport.DataSources)
                {
                    var dataSet = relatorio.Descendants(ns + "DataSet").FirstOrDefault(c => (string)c.Attribute("Name") == fonte.Name);
                    if (dataSet == null)
                    {
                        continue;
                    }
                    var campos = dataSet.Descendants(ns + "Field").ToList();
                    var grade = new DataGridView() { Dock = DockStyle.Top, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
                    foreach (var campo in campos)
                    {
                        grade.Columns.Add((string)campo.Attribute("Name"), (string)campo.Attribute("Name"));
                    }
                    foreach (object linha in (IEnumerable)fonte.Value)
                    {
                        grade.Rows.Add(campos.Select(c => linha.GetType().GetProperty((string)c.Element(ns + "DataField")).GetValue(linha, null)).ToArray());
                    }
                    grade.Height = grade.ColumnHeadersHeight + grade.Rows.GetRowsHeight(DataGridViewElementStates.Visible) + 4;
                    Adicionar(painel, new Label() { Text = fonte.Name, Dock = DockStyle.Top });
                    Adicionar(painel, grade);
                }
            }
            catch (Exception ex)
            {
                Adicionar(painel, new Label() { Text = ex.Message, Dock = DockStyle.Top, AutoSize = true });
            }
            Controls.Add(painel);
        }

        /// <summary>
        /// Docked controls stack from the last one added, so each one goes to the front to keep them
        /// in the order they were added.
        /// </summary>
        private static void Adicionar(Panel painel, Control controle)
        {
            painel.Controls.Add(controle);
            controle.BringToFront();
        }
    }
}
