namespace Coletor.LocalData
{
    /// <summary>
    /// The header of a check kept in the local store while it is open.
    /// </summary>
    public class PacoteLocalModel
    {
        public int Id { get; set; }
        public string Codigo { get; set; }
        public string NFSaida { get; set; }
        public string Caixa { get; set; }
        public string Cliente { get; set; }
        public string Filial { get; set; }
        public string Moeda { get; set; }
        public string TabelaPreco { get; set; }
        public string TabelaPrecoDesc { get; set; }
        public string Transportadora { get; set; }
        public string Usuario { get; set; }
    }
}
