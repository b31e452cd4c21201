/*
 * A WPF window for checking a package's products against barcode scans, with the grid of products
 * bound to a PacoteViewModel reached through the wrapped BaseWindow. Each button hands work to
 * Win.AssincronoMetodo as a pair of actions: a first one such as setExecuting or openPopUp, then
 * the work itself, which gets the dispatcher captured at the call. The work goes back through that
 * dispatcher for grid changes, message boxes and new windows. Grid rows are colored by how the
 * validated quantity compares with the expected one, and closing the window sends the package to
 * the service before cancelling it in the view model.
 */
using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Coruja.Model;
using Proxy;
using Utility.Comunication;
using Utility.Sound;
using System.Windows.Threading;

namespace Coletor.View
{
    public partial class ValidacaoView : Window
    {

        public Coletor.Base.BaseWindow Win { get; set; }
        /// <summary>
        /// Reads and writes Win.viewModel with a cast, so Win must be set before this property is
        /// used, and whatever Win holds must be a PacoteViewModel.
        /// </summary>
        public Coletor.MV.PacoteViewModel viewModel
        {
            get { return (Coletor.MV.PacoteViewModel)Win.viewModel; }
            set { Win.viewModel = value; }
        }
        
        public ValidacaoView()
        {
            // Win is created before the viewModel setter runs, because that setter dereferences
            // Win.
            Win = new Coletor.Base.BaseWindow();
            InitializeComponent();
            viewModel = new Coletor.MV.PacoteViewModel();
            DataContext = viewModel;
        }

        /// <summary>
        /// LoadingRow fires when a row container is made or reused, so these colors replace any
        /// color AtualizarGrid gave a row that scrolled away. Example: Qtde 5 and QtdeValidado 3 is
        /// red (still missing), 5 and 5 is green-yellow, 5 and 6 is orange-red (over-validated).
        /// </summary>
        private void dgItens_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            ProdutoModel prod = e.Row.DataContext as ProdutoModel;
            if (prod != null)
            {
                if (prod.Qtde == prod.QtdeValidado)
                {
                    e.Row.Background = Brushes.GreenYellow;
                }
                else if (prod.Qtde < prod.QtdeValidado)
                    e.Row.Background = new SolidColorBrush(Colors.OrangeRed);
                else if (prod.Qtde > prod.QtdeValidado)
                    e.Row.Background = new SolidColorBrush(Colors.Red);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AtualizarGridAssincrono();
        }

        private void Button_Click_SalvareFechar(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_SalvarSemFechar(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Sair(object sender, RoutedEventArgs e)
        {
            MessageBoxResult mensagem = MessageBox.Show("Deseja sair realmente?", "Sair", MessageBoxButton.YesNo);
            if (mensagem == MessageBoxResult.Yes)
            {
                this.Close();
            }
        }

        private void Button_Minimizar(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Button_ImprimirDevolucao(object sender, RoutedEventArgs e)
        {
            ImprimirDevolucaAssincrono();
        }

        private void Button_ImprimirComplementacao(object sender, RoutedEventArgs e)
        {
            ImprimirComplementacaoAssincrono();

        }

        private void AtualizarPacoteDispacher(Dispatcher dispatcher)
        {
            

            // The dispatcher is passed on so the view model can reach the UI thread. Errors are
            // joined one description per line and shown through Invoke, because a MessageBox
            // belongs on the UI thread.
            MessageResponse<Boolean> resp = viewModel.AtualizarPacote(dispatcher);
            if (resp.HasErrors())
            {
                dispatcher.Invoke(
                     () =>
                     {
                         MessageBox.Show(String.Join(Environment.NewLine, resp.Exceptions.Select(c => c.Description).ToList()), "Erro");
                     }
                     );
            }

        }

        private void CancelarPacoteDispacher(Dispatcher dispatcher)
        {
            viewModel.CancelarPacote(dispatcher);

        }

        public void AtualizarPacoteAssincrono()
        {
            // CurrentDispatcher is read here, on the calling thread, which is the UI thread when
            // this runs from a button click. Read inside the work action instead, it would give
            // the dispatcher of whatever thread runs that action.
            var dispacher = Dispatcher.CurrentDispatcher;
            Win.AssincronoMetodo(() => { this.openPopUp(); }, () => { this.AtualizarPacoteDispacher(dispacher); });

        }
        public void AtualizarGridAssincrono()
        {
            var dispacher = Dispatcher.CurrentDispatcher;
            Win.AssincronoMetodo(() =>this.setExecuting(),  () => { this.AtualizarGridDispacher(dispacher); });

        }

        public void CancelarPacoteAssincrono()
        {
            var dispacther = Dispatcher.CurrentDispatcher;
            Win.AssincronoMetodo(() => { this.openPopUp(); }, () => { this.CancelarPacoteDispacher(dispacther); });

        }
        
       



        public void ImprimirDevolucaAssincrono()
        {
            var dispacther = Dispatcher.CurrentDispatcher;
            Win.AssincronoMetodo(() => { this.openPopUp(); }, () => { this.ImprimirDevolucao(dispacther); });

        }

        public void ImprimirComplementacaoAssincrono()
        {
            var dispacther = Dispatcher.CurrentDispatcher;
            Win.AssincronoMetodo(() => { this.openPopUp(); }, () => { this.ImprimirComplementacao(dispacther); });

        }

        private void AtualizarGridDispacher(Dispatcher dispacher)
        {
            dispacher.Invoke(
            () =>
            {
                this.AtualizarGrid();
            }
            );

        }

        private void AtualizarGrid()
        {
            // Each selected item is selected in turn only to get its row container by
            // SelectedIndex. Its row turns green-yellow once QtdeRestante is 0 and otherwise
            // clears to transparent, and SelectedIndex is then reset to -1.
            foreach (ProdutoModel itemSel in viewModel.Itens.Where(c => c.IsSelected))
            {
                dgItensValidacao.SelectedItem = itemSel;
                DataGridRow r = (DataGridRow)dgItensValidacao.ItemContainerGenerator.ContainerFromIndex(dgItensValidacao.SelectedIndex);
                // A row scrolled out of view has no container, so it is left as it is.
                if (r != null && itemSel.QtdeRestante == 0)
                {
                    r.Background = Brushes.GreenYellow;
                }
                else if (r != null)
                {
                    r.Background = Brushes.Transparent;
                }
                dgItensValidacao.SelectedIndex = -1;

            }
            // The match is taken before AtualizarItens runs, so itemExiste is the item with this
            // barcode that still lacked quantity before the update. The scanned code is compared
            // as-is against trimmed item barcodes.
            var codigoBarra = viewModel.CodigoBarra;

            var itemExiste = viewModel.Itens.Where(c => c.CodigoBarra.Trim() == codigoBarra && c.QtdeValidado < c.Qtde).FirstOrDefault();
            // Return code 2 means the barcode is unknown or not in this check, and 1 means the
            // product already has its full quantity. Each of these beeps, shows a message and
            // clears the barcode, and any other value shows nothing.
            int itemValido = viewModel.AtualizarItens(this);
            if (itemValido == 2)
            {
                Utility.Sound.Beep.AssincronoBeep(TypeSound.Error);
                MessageBox.Show("Codigo de barra inválido ou produto não está nesta conferência.", "Erro", MessageBoxButton.OK);
                viewModel.CodigoBarra = "";
            }
            else if (itemValido == 1)
            {
                Utility.Sound.Beep.AssincronoBeep(TypeSound.Error);
                MessageBox.Show("Esse produto ja possui a quantidade ideal.", "Erro", MessageBoxButton.OK);
                viewModel.CodigoBarra = "";
            }

            // Example: with Qtde 3 and QtdeValidado 2 before the scan, itemExiste is found and the
            // row turns yellow, or red if the update returned 1. ScrollIntoView runs before asking
            // for the container, and the null check skips a row that has none.
            if (itemExiste != null)
            {
                dgItensValidacao.SelectedItem = itemExiste;
                dgItensValidacao.ScrollIntoView(itemExiste);
                DataGridRow r = (DataGridRow)dgItensValidacao.ItemContainerGenerator.ContainerFromIndex(dgItensValidacao.SelectedIndex);
                if (r != null && itemValido == 1)
                {
                    r.Background = Brushes.Red;
                }
                else if (r != null)
                {
                    r.Background = Brushes.Yellow;
                }
                dgItensValidacao.SelectedIndex = -1;
            }
            else if (itemValido == 1)
            {
                ProdutoModel itemCompleto = viewModel.Itens.Where(c => c.CodigoBarra.Trim() == codigoBarra).FirstOrDefault();
                dgItensValidacao.SelectedItem = itemCompleto;
                dgItensValidacao.ScrollIntoView(itemCompleto);
                DataGridRow r = (DataGridRow)dgItensValidacao.ItemContainerGenerator.ContainerFromIndex(dgItensValidacao.SelectedIndex);
                if (r != null)
                    r.Background = Brushes.Red;
                dgItensValidacao.SelectedIndex = -1;
            }
        }
        private void ImprimirDevolucao(Dispatcher dispatcher)
        {
            // Only items with quantity still outstanding go into the return list. Example: boxes
            // "A", "A", "B" give Caixa "A, B", and Pedidos is built the same way from the orders.
            viewModel.Pacote.Itens = viewModel.Itens.Where(c => c.QtdeRestante > 0).ToList();
            if (viewModel.Pacote.Itens != null)
            {
                viewModel.Pacote.Caixa = String.Join(", ", viewModel.Pacote.Itens.Select(c => c.Caixa).Distinct().ToList());
                viewModel.Pacote.Pedidos = String.Join(", ", viewModel.Pacote.Itens.Select(c => c.Pedido).Distinct().ToList());

            }
            // The packing list window is created and shown through the dispatcher, because WPF
            // windows must be made on a UI thread.
            dispatcher.Invoke(
               () =>
               {
                   PackingListRestante packingList = new PackingListRestante();
                   packingList.viewModel = viewModel;
                   packingList.Show();
               }
               );

            
        }

        private void ImprimirComplementacao(Dispatcher dispatcher)
        {
            // The same as ImprimirDevolucao, but it keeps the items with excess quantity and opens
            // a PackingList instead of a PackingListRestante.
            viewModel.Pacote.Itens = viewModel.Itens.Where(c => c.QtdeExcesso > 0).ToList();
            if (viewModel.Pacote.Itens != null)
            {
                viewModel.Pacote.Caixa = String.Join(", ", viewModel.Pacote.Itens.Select(c => c.Caixa).Distinct().ToList());
                viewModel.Pacote.Pedidos = String.Join(", ", viewModel.Pacote.Itens.Select(c => c.Pedido).Distinct().ToList());

            }
            
            dispatcher.Invoke(
              () =>
              {
                  PackingList packingList = new PackingList();
                  packingList.viewModel = viewModel;
                  packingList.Show();

              }
              );

        }
        public void openPopUp()
        {
        }
        public  void setExecuting()
        {
            viewModel.Executing = true;
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            try
            {
                PacoteClient proxy = new PacoteClient();
                // Versao and Usuario fall back to empty strings when the "Version" setting or the
                // logged user is missing.
                viewModel.Pacote.Versao = ConfigurationManager.AppSettings["Version"] != null ? ConfigurationManager.AppSettings["Version"] : "";

                viewModel.Pacote.Usuario = viewModel.UsuarioLogado != null ? viewModel.UsuarioLogado.Login : "";
                // CancelarPacote runs only if FinalizarVendasProd does not throw.
                proxy.FinalizarVendasProd(viewModel.Pacote);
                viewModel.CancelarPacote(Dispatcher.CurrentDispatcher);
            }
            catch (Exception ex)
            {
                while (ex.InnerException != null) ex = ex.InnerException;

                // Only the innermost exception's message is shown. e.Cancel is never set, so the
                // window still closes after an error.
                MessageBox.Show(ex.Message, "Erro", MessageBoxButton.OK);
            }
        }
    }
}
