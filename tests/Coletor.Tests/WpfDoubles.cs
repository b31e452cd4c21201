using System;
using Coletor.MV;

// Test doubles for the few WPF types that PacoteViewModel touches, so that its rules run on any
// platform: the dispatcher runs the work at once, and the slot dialog answers as the test says.
namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public object Invoke(Delegate method)
        {
            return method.DynamicInvoke();
        }
    }
}

namespace System.Windows
{
    public class Window
    {
        public bool Topmost { get; set; }
        public Window Owner { get; set; }
    }
}

namespace Coletor.View
{
    public class EnderecoCleanView : System.Windows.Window
    {
        /// <summary>
        /// What the operator does in the dialog.
        /// </summary>
        public static Action<EnderecoCleanViewModel> Escolha = viewModel => { };

        public EnderecoCleanViewModel viewModel { get; } = new EnderecoCleanViewModel();

        public void alterDisplayMember()
        {
        }

        public bool? ShowDialog()
        {
            Escolha(viewModel);
            return viewModel.Cleaned;
        }
    }
}
