using System;
using System.ComponentModel;

namespace Coruja.Model
{
    /// <summary>
    /// One line of a check: a product (code, colour and size) with the quantity ordered (Qtde) and
    /// the quantity scanned into the box (QtdeValidado).
    /// </summary>
    public class ProdutoModel : INotifyPropertyChanged
    {
        private int _qtdeValidado;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Caixa { get; set; }
        public string ChaveNFE { get; set; }
        public string Codigo { get; set; }
        public string CodigoBarra { get; set; }
        public string Cor { get; set; }
        public string CorCodigo { get; set; }
        public string Descricao { get; set; }
        public string Endereco { get; set; }
        public string Grade { get; set; }
        public string ItemImpressao { get; set; }
        public string NFSaida { get; set; }
        public string Pedido { get; set; }
        public string Tamanho { get; set; }
        public int Qtde { get; set; }
        public int QtdeEmbalagem { get; set; }
        public int TamanhoOrder { get; set; }
        public decimal Peso { get; set; }
        public decimal Preco { get; set; }
        public bool IsSelected { get; set; }
        public bool IsErro { get; set; }

        public int QtdeValidado
        {
            get { return _qtdeValidado; }
            set
            {
                _qtdeValidado = value;
                OnPropertyChanged("QtdeValidado");
                OnPropertyChanged("QtdeRestante");
                OnPropertyChanged("QtdeExcesso");
            }
        }

        /// <summary>
        /// Units still missing from the box: ordered less scanned, never below 0.
        /// </summary>
        public int QtdeRestante
        {
            get { return Math.Max(Qtde - QtdeValidado, 0); }
        }

        /// <summary>
        /// Units scanned over the ordered quantity, never below 0.
        /// </summary>
        public int QtdeExcesso
        {
            get { return Math.Max(QtdeValidado - Qtde, 0); }
        }

        public int Falta
        {
            get { return QtdeRestante; }
        }

        public int Excesso
        {
            get { return QtdeExcesso; }
        }

        /// <summary>
        /// The line as listed when slots are shared by product code: slot, code and description.
        /// </summary>
        public string DescricaoReferencia
        {
            get { return Endereco + " - " + Codigo + " - " + Descricao; }
        }

        /// <summary>
        /// The line as listed when slots are shared by barcode: slot, barcode, description, colour
        /// and size.
        /// </summary>
        public string DescricaoSKU
        {
            get { return Endereco + " - " + CodigoBarra + " - " + Descricao + " " + Cor + " " + Tamanho; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
