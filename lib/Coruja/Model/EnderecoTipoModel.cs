namespace Coruja.Model
{
    /// <summary>
    /// A slot type offered in the slot settings: 1 Referência, 2 SKU.
    /// </summary>
    public class EnderecoTipoModel
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
    }
}
