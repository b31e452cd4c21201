namespace Utility.Extensions
{
    public static class NumeroExtensions
    {
        /// <summary>
        /// The number padded with zeros on the left to the given number of digits: 5 gives "005".
        /// </summary>
        public static string CompleteNumero(this int numero, int digitos)
        {
            return numero.ToString().PadLeft(digitos, '0');
        }
    }
}
