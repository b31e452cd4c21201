namespace Coruja.Model
{
    /// <summary>
    /// Slot settings: how many slots the box has (0 turns slots off) and whether a slot is shared by
    /// product code (TipoId 1, Referência) or by barcode (TipoId 2, SKU).
    /// </summary>
    public class EnderecoConfigModel
    {
        public int QtdeEnd { get; set; }
        public int TipoId { get; set; }
    }
}
