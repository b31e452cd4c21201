/*
 * Shows a packing-list report for the view model's Pacote, listing only items with excess
 * quantity. The view model is not created here, so a caller must assign viewModel before the
 * report viewer fires Load. The Load handler then feeds the report its two data sources once.
 */
using Coletor.Base;
using Coletor.MV;
using System;
using System.Linq;
using System.Windows;
using Microsoft.Reporting.WinForms;
using System.Collections.Generic;
using Coruja.Model;

namespace Coletor.View
{
    public partial class PackingList : Window
    {
        private bool _isReportViewerLoaded;
        public BaseWindow Win { get; set; }
        public PacoteViewModel viewModel { get { return (PacoteViewModel)Win.viewModel; } set { Win.viewModel = value; } }

        #region Construtores
        public PackingList()
        {
            InitializeComponent();
            this.Title = "Packing list";
            this.Win = new BaseWindow();

            this.rpvPackingList.Load += ReportViewer_Load;
        }
        #endregion

        #region Tratamento de Eventos
        private void ReportViewer_Load(object sender, EventArgs e)
        {
            // The flag stops repeated Load events from adding the data sources again.
            if (!_isReportViewerLoaded)
            {

                // The report source takes a collection, so the single Pacote is wrapped in a
                // one-item list.
                List<PedidoModel> pacotes = new List<PedidoModel>();
                pacotes.Add(viewModel.Pacote);

                // Relatório de pedidos
                var rds1 = new ReportDataSource("PedidoDS", pacotes);
                // Only items with QtdeExcesso above zero reach the report, so an item with 0 is
                // left out.
                var rds2 = new ReportDataSource("PedidoItens", viewModel.Pacote.Itens.Where(c => c.QtdeExcesso > 0).ToList());
                this.rpvPackingList.LocalReport.DataSources.Add(rds1);
                this.rpvPackingList.LocalReport.DataSources.Add(rds2);
                this.rpvPackingList.LocalReport.ReportPath = "../Relatorios/PackingList.rdlc";
                this.rpvPackingList.RefreshReport();

                _isReportViewerLoaded = true;
            }
        }
        #endregion

    }
}
