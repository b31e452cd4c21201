namespace Coletor.LocalData
{
    /// <summary>
    /// One line of an open check in the local store, with its scanned count and slot.
    /// </summary>
    public class PacoteItemLocalModel
    {
        public int PacoteId { get; set; }
        public int Qtde { get; set; }
        public int QtdeValidado { get; set; }
        public int QtdeEmbalagem { get; set; }
        public int Tamanho { get; set; }
        public decimal Preco { get; set; }
        public string NF_Saida { get; set; }
        public string Caixa { get; set; }
        public string Cor { get; set; }
        public string CorDesc { get; set; }
        public string Produto { get; set; }
        public string ProdutoDesc { get; set; }
        public string Pedido { get; set; }
        public string CodigoBarra { get; set; }
        public string Endereco { get; set; }
        public string ItemImpressao { get; set; }
        public string TamanhoDesc { get; set; }
    }
}
