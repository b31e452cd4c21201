/*
 * Drives a box-checking window: the user types a package code to load its items, then enters
 * barcodes that the view model matches against the item list. Grid rows are painted yellow for the
 * matched item that still lacked quantity, or red when no such item remained and the view model
 * returned code 1. Each long operation captures the UI thread's Dispatcher, then passes
 * Win.AssincronoMetodo a pre-step (openPopUp or setExecuting), a work delegate and a completion
 * callback. The work delegates route control and MessageBox access back through that Dispatcher,
 * and every completion callback is ChangeDispatcher. Saving, finishing and cancelling all reuse
 * viewModel.Salvar or CancelarPacote, and the validation and report windows are handed this same
 * view model instance.
 */
using Coletor.Controls;
using Coletor.LocalData;
using Coletor.View;
using Coruja.Model;
using Proxy;
using Utility.Comunication;
using Utility.Sound;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Reporting.WinForms;
using System.Media;
using System.Windows.Media;

namespace Coletor.View
{
    public partial class PacoteView : Window
    {
        //common windows components
        public Base.BaseWindow Win { get; set; }

        //MVVM property
        public MV.PacoteViewModel viewModel
        {
            // The view model is stored on the BaseWindow helper, so Win must exist before this
            // property is used; the direct cast throws if Win.viewModel holds another type.
            get { return (MV.PacoteViewModel)Win.viewModel; }
            set { Win.viewModel = value; }
        }

        //constructor
        public PacoteView()
        {
            // Win is created before InitializeComponent and before the setter below, because the
            // viewModel property forwards to it.
            Win = new Base.BaseWindow();
            InitializeComponent();
            this.viewModel = new MV.PacoteViewModel();
            this.DataContext = viewModel;
        }

        // Events Responses

		private void Window_KeyDown(object sender, KeyEventArgs e)
        { 
			// Any key pressed in the window moves focus to the barcode box while IsSelected is
			// true, otherwise to the package code box, so typing lands in the field the current
			// state expects.
			if (viewModel.IsSelected == true)
			{
				CodigoBarra.Focus();
			}
			else
			{
				Codigo.Focus();
			} 
        }


        private void Codigo_KeyUp(object sender, KeyEventArgs e)
        {
            // Return starts the load only when NotExecuting is true. Any other key, or a Return
            // while busy, copies the box text into Pacote.Codigo, so the code is current when
            // Return is finally handled.
            if (e.Key == Key.Return && viewModel.NotExecuting)
			{
				AtualizarPacoteAssincrono();
			} 
            else
            {
                viewModel.Pacote.Codigo = ((TextBox)sender).Text;
            }
        }

		
		private void CodigoBarra_KeyUp(object sender, KeyEventArgs e)
		{
			// Unlike the code box, non-Return keys are also ignored while busy, so CodigoBarra
			// cannot change under a scan being processed.
			if (e.Key == Key.Return && viewModel.NotExecuting)
			{
			    AtualizarGridAssincrono();
			}
			else if (e.Key != Key.Return && viewModel.NotExecuting)
			{
                viewModel.CodigoBarra = ((TextBox)sender).Text;
			}
		}

		/// <summary>
		/// Highlighting is recomputed from ProdutoModel.IsSelected each time a row loads, so a row
		/// painted red or yellow by AtualizarGrid turns yellow or white again when it reloads.
		/// </summary>
		private void dgItens_LoadingRow(object sender, DataGridRowEventArgs e)
		{
			ProdutoModel produto = e.Row.DataContext as ProdutoModel;
			if (produto != null)
			{
				if (produto.IsSelected)
				{
					e.Row.Background = System.Windows.Media.Brushes.Yellow;
				}
				else
					e.Row.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
			}
		}
				

		private void Button_OpenValidacao(object sender, RoutedEventArgs e)
		{
			MessageBoxResult result = MessageBox.Show("Deseja finalizar conferência?", "Finalizar", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				FinalizaConferenciaAssincrono();
			}
		}

        /// <summary>
        /// Same path as pressing Return in the barcode box, but without the NotExecuting check.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
			AtualizarGridAssincrono();
		}
		
		private void Button_Click_SalvarSemFechar(object sender, RoutedEventArgs e)
		{
			SalvarLoteAssincrono();
		}

        private void Button_Cancelar(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Deseja realmente cancelar a conferência e perder todas informações que não foram salvas?", "Sair", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				CancelarPacoteAssincrono();
			}			
        }
        
		private void Button_Sair(object sender, RoutedEventArgs e)
		{
			MessageBoxResult result = MessageBox.Show("Conferência sendo realizada." + Environment.NewLine + " Deseja sair realmente?", "Sair", MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				CancelarPacoteAssincronoESair();
			}			
		}

		private void Button_Minimizar(object sender, RoutedEventArgs e)
		{
			this.WindowState = System.Windows.WindowState.Minimized;
		}

		private void Button_Imprimir(object sender, RoutedEventArgs e)
		{
			ImprimirFaltanteAssincrono();
		}
		
		
		//toda operação assincrona
		public void FinalizaConferenciaAssincrono() 
		{
			// Captured on the UI thread at the click, before any work is handed off, so the work
			// delegate can marshal back to it.
			System.Windows.Threading.Dispatcher d = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			Action function = () => 
			{
				// A failed save shows its errors and stops here, so the box is neither validated
				// nor cleared.
				if (!FinalizarConferencia(d))
				{
					return;
				}
				// On success the validation window is queued through AssincronoMetodoSemLoad,
				// again with openPopUp as its pre-step.
				d.Invoke(new Action(() => 
				{
					Win.AssincronoMetodoSemLoad(openPopUp, () =>
					{
						AbrirValidacao(d);
					});
				}));
			};
			Win.AssincronoMetodo(openPopUp, function, () => { ChangeDispatcher(d); });
		}

		private void AbrirValidacao(System.Windows.Threading.Dispatcher dispatcher)
		{
			// ShowDialog blocks until ValidacaoView closes; only then is the package cleared with
			// CancelarPacoteAssincrono, ready for the next box.
			dispatcher.Invoke(new Action(() => 
			{
				//atualizar totais
				viewModel.atualizarProduto();
				//montar janela
				var win = new ValidacaoView();
				win.viewModel = this.viewModel;
				win.viewModel.AtualizarTotaisBipados();
				win.DataContext = win.viewModel;
				win.Owner = this;
				win.ShowDialog();
				CancelarPacoteAssincrono();
			}));
		}

		/// <summary>
		/// Returns true when Salvar reports no errors. Otherwise it closes the popup and shows each
		/// exception's Description on its own line, so two failures appear as two lines in one box,
		/// and returns false.
		/// </summary>
		private bool FinalizarConferencia(System.Windows.Threading.Dispatcher dispatcher)
		{
			MessageResponse<bool> resp = viewModel.Salvar();
			if (resp.HasErrors())
			{
				dispatcher.Invoke(new Action(() =>
				{
					closePopUp();
					MessageBox.Show(string.Join(Environment.NewLine, resp.Exceptions.Select(c => c.Description).ToList()), "Erro");
				}));
			}
			return !resp.HasErrors();
		}

        public void AtualizarPacoteAssincrono()
        {
			System.Windows.Threading.Dispatcher d = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			Action function = () => 
			{
				AtualizarPacoteDispacher(d);
			};
			Win.AssincronoMetodo(openPopUp, function, () => { ChangeDispatcher(d); });
        }
		private void AtualizarPacoteDispacher(System.Windows.Threading.Dispatcher dispatcher) 
		{
			// The grid is rebound and the popup closed whatever the result. Only then are errors
			// shown and IsSelected reset to false, which sends later keystrokes back to the code
			// box through Window_KeyDown.
			MessageResponse<bool> resp = viewModel.AtualizarPacote(dispatcher);
			dispatcher.Invoke(new Action(() => 
			{
				dgItens.ItemsSource = viewModel.ItensBipado;
			    closePopUp();
            }));
			if (resp.HasErrors())
			{	
                dispatcher.Invoke(new Action(() =>
				{	
					MessageBox.Show(string.Join(Environment.NewLine, resp.Exceptions.Select(c => c.Description).ToList()), "Erro");
					viewModel.IsSelected = false;
                }));
			}
		}
		
        public void AtualizarGridAssincrono()
        {
			System.Windows.Threading.Dispatcher d = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			Action function = () => 
			{
				AtualizarGridDispacher(d);
			};			
			// setExecuting marks the view model busy without opening the popup. A second job,
			// queued right after, blanks Erro after about two seconds.
			Win.AssincronoMetodo(setExecuting, function, () => { ChangeDispatcher(d); });
			Win.AssincronoMetodoSemLoad(setExecuting, () => { LimparErroDispacher(d); });
        }

        private void AtualizarGridDispacher(System.Windows.Threading.Dispatcher dispacher)
        {
            dispacher.Invoke(new Action(() =>
            {	
				viewModel.ChangeNotSelectedOrNotExecuting();
            }));
			
			// The flag refresh and the grid update are separate Invoke calls, so the first has
			// finished on the UI thread before AtualizarGrid reads the view model.
			dispacher.Invoke(new Action(() =>
            {	
				AtualizarGrid();
            }));
        }

		private void LimparErroDispacher(System.Windows.Threading.Dispatcher dispatcher)
        {
			// The 2000 ms delay runs inside the delegate given to AssincronoMetodoSemLoad; only
			// the reset of Erro is marshalled to the UI thread.
			Thread.Sleep(2000);
			dispatcher.Invoke(new Action(() =>
			{
				viewModel.Erro = "";
			}));
		}
		
		private void ChangeDispatcher(System.Windows.Threading.Dispatcher dispatcher)
        {
            dispatcher.Invoke(new Action(() =>
            {	
				viewModel.ChangeNotSelectedOrNotExecuting();
            }));
        }

        private void AtualizarGrid()
        {
            string codigoBarra = viewModel.CodigoBarra;
            // Before the scan is applied, each previously highlighted item is selected so
            // SelectedIndex finds its row, which is painted white; the selection is then cleared.
            foreach (ProdutoModel selectedProduto in viewModel.Itens.Where(c => c.IsSelected))
            {
                dgItens.SelectedItem = selectedProduto;
                var row = (DataGridRow)dgItens.ItemContainerGenerator.ContainerFromIndex(dgItens.SelectedIndex);
                // A row scrolled out of view has no container; it is painted again when it loads.
                if (row != null)
                    row.Background = System.Windows.Media.Brushes.White;
                dgItens.SelectedIndex = -1;
            }
            // Looked up before AtualizarItens, which may raise QtdeValidado. For example, an item
            // with Qtde 3 and QtdeValidado 2 matches here even if this scan brings it to 3. Only
            // the item's barcode is trimmed.
            var produto = viewModel.Itens.Where(c => c.CodigoBarra.Trim() == codigoBarra && c.QtdeValidado < c.Qtde).FirstOrDefault();
            // Code 2 beeps and rejects the barcode, and code 1 clears the box; any other value
            // leaves the typed text in place.
            int codigo = viewModel.AtualizarItens(this);
			
			if (codigo == 2)
			{
				Beep.AssincronoBeep(TypeSound.Exclamation);
				MessageBox.Show("Codigo de barra inválido.", "Erro", MessageBoxButton.OK);
				viewModel.CodigoBarra = "";
			}
			else if (codigo == 1)
			{
				viewModel.CodigoBarra = "";
			}
			dgItens.ItemsSource = viewModel.ItensBipado;
			
			 //mudando linha para vermelha ou amarela
            if (produto != null)
            {
                // Select, scroll, then read the container: ScrollIntoView brings the row into view
                // so ContainerFromIndex can return it.
                dgItens.SelectedItem = produto;
                dgItens.ScrollIntoView(produto);
                var row = (DataGridRow)dgItens.ItemContainerGenerator.ContainerFromIndex(dgItens.SelectedIndex);
				if(row != null)
					row.Background = System.Windows.Media.Brushes.Yellow;
                dgItens.SelectedIndex = -1;
            }
            else if (codigo == 1)
            {
                // Reached when no item with this barcode lacked quantity but the view model
                // returned 1; the first item with the barcode is painted red.
                var selectedProduto = viewModel.Itens.Where(c => c.CodigoBarra.Trim() == codigoBarra).FirstOrDefault();
                dgItens.SelectedItem = selectedProduto;
                dgItens.ScrollIntoView(selectedProduto);
                var row = (DataGridRow)dgItens.ItemContainerGenerator.ContainerFromIndex(dgItens.SelectedIndex);
                if (row != null)
                    row.Background = System.Windows.Media.Brushes.Red;
                dgItens.SelectedIndex = -1;
            }
        }

		
		public void CancelarPacoteAssincrono()
		{
			System.Windows.Threading.Dispatcher d = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			Action function = () => 
			{
				CancelarPacoteDispacher(d);
			};
			Win.AssincronoMetodo(openPopUp, function, () => { ChangeDispatcher(d); });
		}
		
		/// <summary>
		/// Only closes the window through the dispatcher; unlike CancelarPacoteAssincrono, it does
		/// not call the view model's CancelarPacote.
		/// </summary>
		public void CancelarPacoteAssincronoESair()
		{
			System.Windows.Threading.Dispatcher d = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			Action function = () => 
			{
				d.Invoke(new Action(() =>
				{	
					this.Close();
				}));
			};
			Win.AssincronoMetodo(openPopUp, function, () => { ChangeDispatcher(d); });
		}
		
		private void CancelarPacoteDispacher(System.Windows.Threading.Dispatcher dispatcher)
		{
			// Used from a work delegate and from inside SalvarLote's UI-thread block. After the
			// grid is rebound and the popup closed, a separate job waits 600 ms and then refreshes
			// the view model's flags.
			viewModel.CancelarPacote(dispatcher);
			dispatcher.Invoke(new Action(() => 
			{
				dgItens.ItemsSource = viewModel.ItensBipado;
			    closePopUp();
            }));
			 Win.AssincronoMetodoSemLoad(openPopUp, () =>
			 {
				 Thread.Sleep(600);
				 dispatcher.Invoke(new Action(() => 
				 {
					 viewModel.ChangeNotSelectedOrNotExecuting();
				 }));
			 });
		}

		public void SalvarLoteAssincrono() 
		{
			System.Windows.Threading.Dispatcher d = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			Action function = () => 
			{
				SalvarLote(d);
			};
			Win.AssincronoMetodo(openPopUp, function, () => { ChangeDispatcher(d); });
		}
		
		private void SalvarLote(System.Windows.Threading.Dispatcher dispatcher)
		{	
			// Same Salvar as finishing, but the popup is closed before errors are checked, and on
			// success the user may go on filling the same box.
			MessageResponse<bool> resp = viewModel.Salvar();
            dispatcher.Invoke(new Action(() => 
            {
				closePopUp();
            }));
			
			if (resp.HasErrors())
			{	
                dispatcher.Invoke(new Action(() =>
				{	
					MessageBox.Show(string.Join(Environment.NewLine, resp.Exceptions.Select(c => c.Description).ToList()), "Erro");
				}));
				return;
			}
			
			dispatcher.Invoke(new Action(() => 
            {
				// Any QtdeRestante total above zero offers a report of the missing items, opened
				// through the parameterless ImprimirFaltante on the UI thread.
				if (viewModel.Itens.Sum(c => c.QtdeRestante) > 0)
				{	
					MessageBoxResult ret = MessageBox.Show("Caixa " + viewModel.Pacote.Caixa + " foi salvo com sucesso. Etiqueta de caixa aberta será impressa." + Environment.NewLine + "Deseja imprimir um relatório com os itens que ainda faltam ser colocado na caixa?", "Sucesso", MessageBoxButton.YesNo);
					if (ret == MessageBoxResult.Yes)
					{
						ImprimirFaltante();
				    }
				}
				else
				{
					MessageBox.Show("Caixa " + viewModel.Pacote.Caixa + " foi salvo com sucesso. Etiqueta de caixa aberta será impressa.", "Sucesso", MessageBoxButton.OK);
				}
				// Caixa is kept in a local before CancelarPacoteDispacher runs, and it becomes the
				// code reloaded if the user continues.
				var codigoNew = viewModel.Pacote.Caixa;
				// Already on the UI thread here, so this method's own dispatcher.Invoke runs
				// inline.
				CancelarPacoteDispacher(dispatcher);
				MessageBoxResult ret2 = MessageBox.Show("Continuar conferindo a caixa " + codigoNew + ".", "Conferência", MessageBoxButton.YesNo);
				if (ret2 == MessageBoxResult.Yes)
				{
					// Setting Codigo and calling AtualizarPacoteAssincrono does what pressing
					// Return in the code box does.
					viewModel.Pacote.Codigo = codigoNew;
					AtualizarPacoteAssincrono();
				}
			}));
		}
		
		public void ImprimirFaltanteAssincrono()
		{
			System.Windows.Threading.Dispatcher d = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			Action function = () => 
			{
				ImprimirFaltante(d);
			};
			Win.AssincronoMetodo(openPopUp, function, () => { ChangeDispatcher(d); });
		}
		
		
		/// <summary>
		/// The UI-thread overload copies the items onto the package and opens the report, without
		/// the Pedidos join or popup handling of the dispatcher overload.
		/// </summary>
		private void ImprimirFaltante()
		{
			viewModel.Pacote.Itens = viewModel.Itens.ToList();
			var win = new View.PackingListRestante();
			win.viewModel = this.viewModel;
			win.Show();
		}

		/// <summary>
		/// Builds the report data inside the work delegate, then creates the window through the
		/// dispatcher. Show is non-modal, so the popup closes straight after.
		/// </summary>
		private void ImprimirFaltante(System.Windows.Threading.Dispatcher dispatcher)
		{
			viewModel.Pacote.Itens = viewModel.Itens.ToList();
			
			if (viewModel.Pacote.Itens != null)
			{
				// Every item's Pedido is joined, for example orders "A" and "B" become "A, B". Caixa
				// stays the box being checked, which a later save and its messages use.
				viewModel.Pacote.Pedidos = string.Join(", ", viewModel.Pacote.Itens.Select(c => c.Pedido).ToList());
			}
			
			dispatcher.Invoke(new Action(() => 
			{
				var win = new View.PackingListRestante();
				win.viewModel = this.viewModel;
				win.Show();
				closePopUp();
			}));
		}

		/// <summary>
		/// Pre-step for the heavier operations. closePopUp only hides the popup and leaves
		/// Executing untouched.
		/// </summary>
		public void openPopUp()
        {
            viewModel.Executing = true;
            popUp.IsOpen = true;
        }
        public void closePopUp()
        {
            popUp.IsOpen = false;
        }
        /// <summary>
        /// Sets Executing without the popup; used for barcode scans.
        /// </summary>
        public void setExecuting()
        {
            viewModel.Executing = true;
        }
    
    }
}
