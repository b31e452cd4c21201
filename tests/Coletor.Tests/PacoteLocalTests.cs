/*
 * Exercises the XML store that keeps checks in progress: opening a check, saving and updating its
 * lines, finding it again, removing it, the slot settings, and how a store file that can't be
 * parsed is reported. Each test runs on a new instance, and the constructor deletes the store file
 * first, so no test sees another's data. The collection name is shared with PacoteViewModelTests,
 * so xUnit never runs the two classes at once on the one file.
 */
using System;
using System.IO;
using System.Linq;
using Coletor.LocalData;
using Coruja.Model;
using Xunit;

namespace Coletor.Tests
{
    /// <summary>
    /// The local store as PacoteViewModel uses it; every test starts from an empty store.
    /// </summary>
    [Collection("PacoteLocal.xml")]
    public class PacoteLocalTests
    {
        private static readonly string Arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PacoteLocal.xml");
        private readonly PacoteLocal pacoteLocal = new PacoteLocal();

        public PacoteLocalTests()
        {
            File.Delete(Arquivo);
        }

        private int CriarPacoteComItens()
        {
            // Opens check PED1001 for invoice 000101 and adds two lines with 3 ordered each; the
            // returned Id is the one that later lookups and removal must match.
            var pacote = pacoteLocal.CriarPacote(new PacoteLocalModel() { Codigo = "PED1001", NFSaida = "000101", Caixa = "" }).Result;
            foreach (var codigoBarra in new[] { "7891000000014", "7891000000021" })
            {
                pacoteLocal.SalvarItem(new PacoteItemLocalModel() { PacoteId = pacote.Id, NF_Saida = "000101", Pedido = "PED1001", Produto = "CAM01", Cor = "01", Qtde = 3, CodigoBarra = codigoBarra, ProdutoDesc = "Camiseta" });
            }
            return pacote.Id;
        }

        [Fact]
        public void AResumedCheckHasEveryLineOnceWithItsLastCountAndSlot()
        {
            int id = CriarPacoteComItens();
            for (int qtde = 1; qtde <= 2; qtde++)
            {
                // Saves the second barcode again twice, counting 1 then 2 with slots 001 then 002,
                // and without Qtde or ProdutoDesc and with a different NF_Saida, to show that a
                // later save updates the existing line.
                pacoteLocal.SalvarItem(new PacoteItemLocalModel() { PacoteId = id, NF_Saida = "PED1001", Pedido = "PED1001", Produto = "CAM01", Cor = "01", CodigoBarra = "7891000000021", QtdeValidado = qtde, Endereco = "00" + qtde });
            }

            var porCodigo = pacoteLocal.GetPacote(new PacoteLocalModel() { Codigo = "PED1001", NFSaida = "PED1001" });
            // Looking up by the invoice number in Codigo must find the same check as looking up by
            // the order code.
            var porNF = pacoteLocal.GetPacote(new PacoteLocalModel() { Codigo = "000101", NFSaida = "000101" });
            var itens = pacoteLocal.GetPacoteAbertoItens(new PacoteItemLocalModel() { PacoteId = id, NF_Saida = "000101" }).Result;

            Assert.True(id > 0);
            Assert.Equal(id, porCodigo.Result.Id);
            Assert.Equal(id, porNF.Result.Id);
            // Still two lines in the order they were first saved: the updates added none.
            Assert.Equal(new[] { "7891000000014", "7891000000021" }, itens.Select(c => c.CodigoBarra));
            Assert.Equal(2, itens[1].QtdeValidado);
            Assert.Equal("002", itens[1].Endereco);
            // The ordered quantity and description from the first save survive the later updates,
            // which carried neither.
            Assert.Equal(3, itens[1].Qtde);
            Assert.Equal("Camiseta", itens[1].ProdutoDesc);
        }

        [Fact]
        public void ARemovedCheckIsNotFoundAndHasNoLines()
        {
            int id = CriarPacoteComItens();

            var resp = pacoteLocal.ApagarPacoteAberto(new PacoteLocalModel() { Id = id });

            Assert.False(resp.HasErrors());
            // After removal, the lookup answers with no error but a null Result, and the lines for
            // that Id are gone as well.
            Assert.Null(pacoteLocal.GetPacote(new PacoteLocalModel() { Codigo = "PED1001", NFSaida = "PED1001" }).Result);
            Assert.Empty(pacoteLocal.GetPacoteAbertoItens(new PacoteItemLocalModel() { PacoteId = id }).Result);
        }

        [Fact]
        public void SlotSettingsAreOffUntilSaved()
        {
            var padrao = pacoteLocal.GetEnderecoConfig().Result;
            // An empty store answers 0 slots and type 1, which is what leaves slotting off until
            // settings are saved.
            Assert.Equal(0, padrao.QtdeEnd);
            Assert.Equal(1, padrao.TipoId);

            Assert.True(pacoteLocal.SalvarEnderecoConfig(new EnderecoConfigModel() { QtdeEnd = 20, TipoId = 2 }).Result);

            var salvo = pacoteLocal.GetEnderecoConfig().Result;
            Assert.Equal(20, salvo.QtdeEnd);
            Assert.Equal(2, salvo.TipoId);
        }

        [Fact]
        public void AStoreThatCannotBeReadAnswersAnError()
        {
            File.WriteAllText(Arquivo, "not xml");

            var resp = pacoteLocal.GetPacote(new PacoteLocalModel() { Codigo = "PED1001" });
            var config = pacoteLocal.GetEnderecoConfig();

            Assert.True(resp.HasErrors());
            Assert.Null(resp.Result);
            Assert.True(config.HasErrors());
            // The settings read still returns a default model beside its error, unlike GetPacote,
            // whose Result is null.
            Assert.Equal(0, config.Result.QtdeEnd);
        }
    }
}
