/*
 * Checks two string and number helpers: EAN-13 barcode validation and zero-padding numbers to a
 * width.
 */
using Utility.Extensions;
using Xunit;

namespace Coletor.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// For 789100000001 the weighted sum with weights 1,3,1,3… is 46, so the check digit is (10
        /// − 46 mod 10) mod 10 = 4; a wrong digit, a wrong length or a letter all fail.
        /// </summary>
        [Theory]
        [InlineData("7891000000014", true)]
        [InlineData("7891000000015", false)]
        [InlineData("789100000001", false)]
        [InlineData("78910000000140", false)]
        [InlineData("789100000A014", false)]
        public void ValidacaoEAN13AcceptsOnlyThirteenDigitsWithTheirCheckDigit(string codigo, bool valido)
        {
            Assert.Equal(valido, codigo.ValidacaoEAN13());
        }

        [Fact]
        public void CompleteNumeroPadsWithZerosAndNeverCuts()
        {
            Assert.Equal("005", 5.CompleteNumero(3));
            // A number longer than the width keeps every digit.
            Assert.Equal("1234", 1234.CompleteNumero(3));
        }
    }
}
