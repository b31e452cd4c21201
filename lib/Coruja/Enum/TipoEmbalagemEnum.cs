namespace Coruja.Enum
{
    /// <summary>
    /// How a scan is counted: one unit (Unitario) or a whole pack of QtdeEmbalagem units (Multiplo).
    /// </summary>
    public enum TipoEmbalagemEnum
    {
        Unitario,
        Multiplo
    }
}
