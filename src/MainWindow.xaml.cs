using System.Windows;
using Coletor.View;

namespace Coletor
{
    /// <summary>
    /// The start: opens the check of a box or the slot settings.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Button_Conferencia(object sender, RoutedEventArgs e)
        {
            new PacoteView().Show();
        }

        private void Button_EnderecoConfig(object sender, RoutedEventArgs e)
        {
            new EnderecoConfigView().ShowDialog();
        }
    }
}
