/*
 * Shows a report of the items still missing for the view model's Pacote, using the same one-time
 * Load pattern as the packing-list window. viewModel is not created here, so the caller must
 * assign it before Load fires.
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
    public partial class PackingListRestante : Window
    {
        private bool _isReportViewerLoaded;
        public BaseWindow Win { get; set; }
        public PacoteViewModel viewModel { get { return (PacoteViewModel)Win.viewModel; } set { Win.viewModel = value; } }

        #region Construtores
        public PackingListRestante()
        {
            this.Win = new BaseWindow();
            InitializeComponent();
            this.Title = "Itens faltantes";

            this.rpvPackingList.Load += ReportViewer_Load;
        }
        #endregion

        #region Tratamento de Eventos
        private void ReportViewer_Load(object sender, EventArgs e)
        {
            // Keeps the data sources from being added twice when Load fires again.
            if (!_isReportViewerLoaded)
            {

                List<PedidoModel> pacotes = new List<PedidoModel>();
                pacotes.Add(viewModel.Pacote);

                // Relatório de pedidos
                var rds1 = new ReportDataSource("PedidoDS", pacotes);
                // Items come from viewModel.Itens rather than Pacote.Itens. They are sorted by
                // Codigo and kept only while QtdeRestante is above zero, so an item with nothing
                // left is dropped.
                var rds2 = new ReportDataSource("PedidoItens", viewModel.Itens.OrderBy(c => c.Codigo).Where(c => c.QtdeRestante > 0).ToList());
                this.rpvPackingList.LocalReport.DataSources.Add(rds1);
                this.rpvPackingList.LocalReport.DataSources.Add(rds2);
                this.rpvPackingList.LocalReport.ReportPath = "../Relatorios/PackingListRestante.rdlc";
                this.rpvPackingList.RefreshReport();

                _isReportViewerLoaded = true;
            }
        }
        #endregion

    }
}
