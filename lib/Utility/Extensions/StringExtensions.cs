using System.Linq;

namespace Utility.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// True when the text is an EAN-13 code: 13 digits whose last is the check digit of the
        /// first twelve (weights 1 and 3 alternating from the left).
        /// </summary>
        public static bool ValidacaoEAN13(this string codigo)
        {
            if (codigo == null || codigo.Length != 13 || !codigo.All(c => c >= '0' && c <= '9'))
            {
                return false;
            }
            int soma = 0;
            for (int i = 0; i < 12; i++)
            {
                soma += (codigo[i] - '0') * (i % 2 == 0 ? 1 : 3);
            }
            return (10 - soma % 10) % 10 == codigo[12] - '0';
        }
    }
}
