using System;
using System.ComponentModel;
using Coruja.Model;

namespace Coletor.MV
{
    /// <summary>
    /// Base of every view model: change notification, the running flag and the signed-in user.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Stand-in for a sign-in, which the program does not have: the Windows account that runs it
        /// is the one user of the whole program.
        /// </summary>
        private static readonly UsuarioModel usuario = new UsuarioModel() { Login = Environment.UserName };

        private bool _executing;

        public event PropertyChangedEventHandler PropertyChanged;

        public UsuarioModel UsuarioLogado
        {
            get { return usuario; }
        }

        public bool Executing
        {
            get
            {
                return _executing;
            }
            set
            {
                _executing = value;
                notifyPropertyChanged("Executing");
                notifyPropertyChanged("NotExecuting");
            }
        }

        public bool NotExecuting
        {
            get { return !_executing; }
        }

        protected void notifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
