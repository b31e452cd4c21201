using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Coruja.Model;

namespace Coletor.MV
{
    /// <summary>
    /// The choice of a slot to free when every slot is taken: the lines of the check that hold a
    /// slot, the one picked, and whether the operator confirmed (Cleaned) or cancelled.
    /// </summary>
    public class EnderecoCleanViewModel : ViewModelBase
    {
        private const int REFERENCIA = 1;

        private ObservableCollection<ProdutoModel> _itens;

        public ObservableCollection<ProdutoModel> Itens
        {
            get
            {
                return _itens;
            }
            set
            {
                _itens = value;
                notifyPropertyChanged("Itens");
                notifyPropertyChanged("ItensEndereco");
            }
        }

        /// <summary>
        /// The lines that hold a slot, which the slot list shows.
        /// </summary>
        public List<ProdutoModel> ItensEndereco
        {
            get { return Itens == null ? null : Itens.Where(c => c.Endereco != null).ToList(); }
        }

        public int Tipo { get; set; }

        public bool Cleaned { get; set; }

        public ProdutoModel ProdutoModelSelected { get; set; }

        public bool isReferencia()
        {
            return Tipo == REFERENCIA;
        }
    }
}
