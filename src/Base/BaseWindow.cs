using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Coletor.MV;

namespace Coletor.Base
{
    /// <summary>
    /// What every window shares: its view model and the way it runs work off the UI thread.
    /// </summary>
    public class BaseWindow
    {
        public ViewModelBase viewModel { get; set; }

        /// <summary>
        /// Runs load on the calling (UI) thread, then function on a background thread. When function
        /// ends, even by failing, Executing goes false and callback runs, both on the calling thread.
        /// </summary>
        public void AssincronoMetodo(Action load, Action function, Action callback = null)
        {
            load();
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => function();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                viewModel.Executing = false;
                if (callback != null)
                {
                    callback();
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs function on a background thread and nothing else: load is not run and Executing is
        /// left as it is.
        /// </summary>
        public void AssincronoMetodoSemLoad(Action load, Action function)
        {
            Task.Run(function);
        }
    }
}
