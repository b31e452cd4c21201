/*
 * Confirmation window for clearing an address. It wraps its view model in a BaseWindow and binds
 * it as DataContext. Each button stores the answer in the view model's Cleaned flag and then
 * closes, so the caller reads Cleaned after the window has closed.
 */
using System.Windows;
using Coletor.Base;
using Coletor.MV;

namespace Coletor.View
{
    public partial class EnderecoCleanView : Window
    {
        public BaseWindow Win { get; set; }
        /// <summary>
        /// This goes through Win, so Win must be set before it is used, as the constructor does
        /// first.
        /// </summary>
        public EnderecoCleanViewModel viewModel { get { return (EnderecoCleanViewModel)Win.viewModel; } set { Win.viewModel = value; } }

        #region Construtores
        public EnderecoCleanView()
        {
            this.Win = new BaseWindow();
            InitializeComponent();
            this.viewModel = new EnderecoCleanViewModel();
            this.DataContext = this.viewModel;
        }
        #endregion

        #region Métodos
        /// <summary>
        /// The combo box shows either the reference or the SKU description, depending on
        /// isReferencia.
        /// </summary>
        public void alterDisplayMember()
        {
            if (viewModel.isReferencia())
            {
                cbxItens.DisplayMemberPath = "DescricaoReferencia";
            }
            else
            {
                cbxItens.DisplayMemberPath = "DescricaoSKU";
            }
        }
        #endregion

        #region Tratamento de Eventos
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.Cleaned = true;
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.viewModel.Cleaned = false;
            Close();
        }
        #endregion
    }
}
