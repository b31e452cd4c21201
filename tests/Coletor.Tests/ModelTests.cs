/*
 * Checks the order-line and check-settings models: how ProdutoModel derives its remaining and
 * excess counts from the ordered and scanned quantities, which change notices one scan raises, and
 * that ConferenciaConfigModel.AbrirXml reads the packing type both from the shipped settings file
 * and from a file written here.
 */
using System.Collections.Generic;
using System.IO;
using Coruja.Enum;
using Coruja.Model;
using Utility.Extensions;
using Xunit;

namespace Coletor.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// With 5 ordered, scanning 2 leaves 3 to go, scanning 5 leaves nothing, and scanning 7
        /// leaves nothing to go but 2 over, so neither count ever drops below zero.
        /// </summary>
        [Theory]
        [InlineData(2, 3, 0)]
        [InlineData(5, 0, 0)]
        [InlineData(7, 0, 2)]
        public void ProdutoQuantitiesAgainstTheOrderedQuantity(int validado, int restante, int excesso)
        {
            var produto = new ProdutoModel() { Qtde = 5, QtdeValidado = validado };

            Assert.Equal(restante, produto.QtdeRestante);
            Assert.Equal(excesso, produto.QtdeExcesso);
            // Falta and Excesso must always give the same numbers as QtdeRestante and QtdeExcesso.
            Assert.Equal(produto.QtdeRestante, produto.Falta);
            Assert.Equal(produto.QtdeExcesso, produto.Excesso);
        }

        [Fact]
        public void ScanningALineNotifiesItsCounts()
        {
            var produto = new ProdutoModel() { Qtde = 1 };
            var avisos = new List<string>();
            produto.PropertyChanged += (sender, e) => avisos.Add(e.PropertyName);

            produto.QtdeValidado = 1;

            // The list must match exactly, so setting QtdeValidado raises these three notices in
            // this order and no others.
            Assert.Equal(new[] { "QtdeValidado", "QtdeRestante", "QtdeExcesso" }, avisos);
        }

        [Fact]
        public void AbrirXmlReadsTheShippedSettingsAndAMultiploOne()
        {
            var config = new ConferenciaConfigModel();
            Assert.Equal(TipoEmbalagemEnum.Unitario, config.AbrirXml(XmlExtensions.GetXmlConferenciaConfig()).TipoEmbalagem);

            var arquivo = Path.GetTempFileName();
            File.WriteAllText(arquivo, "<ConferenciaConfigModel><TipoEmbalagem>Multiplo</TipoEmbalagem></ConferenciaConfigModel>");
            // The same config object is reused, so AbrirXml returns the model read from the path
            // it is given.
            Assert.Equal(TipoEmbalagemEnum.Multiplo, config.AbrirXml(arquivo).TipoEmbalagem);
            File.Delete(arquivo);
        }
    }
}
