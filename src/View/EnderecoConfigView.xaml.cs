/*
 * Window for editing address settings. The view model is created and bound, and if its Erro text
 * is set, that text is shown at once. The button calls Salvar and shows either a success notice or
 * every returned exception description, one per line.
 */
using Coletor.Base;
using Coletor.MV;
using System.Windows;
using System.Linq;
using System.Windows.Controls;

namespace Coletor.View
{
    public partial class EnderecoConfigView : Window
    {
        public BaseWindow Win { get; set; }
        public EnderecoConfigViewModel viewModel { get { return (EnderecoConfigViewModel)Win.viewModel; } set { Win.viewModel = value; } }

        #region Construtores
        public EnderecoConfigView()
        {
            this.Win = new BaseWindow();
            InitializeComponent();
            this.viewModel = new EnderecoConfigViewModel();
            this.DataContext = this.viewModel;
            // Erro is checked right after the view model is built, so a loading problem is
            // reported before the user edits anything.
            if (!string.IsNullOrEmpty(this.viewModel.Erro)) { MessageBox.Show(this.viewModel.Erro); }
        }
        #endregion

        #region Eventos
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var result = this.viewModel.Salvar();
            if (result.Result) { MessageBox.Show("Salvo com sucesso.", "Sucesso", MessageBoxButton.OK, MessageBoxImage.Information); }
            else { MessageBox.Show(string.Join(System.Environment.NewLine, result.Exceptions.Select(c => c.Description).ToList()), "Erro", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        #endregion
    }
}
