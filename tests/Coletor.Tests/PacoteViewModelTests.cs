/*
 * Drives PacoteViewModel as the check screen does, on the local store, with the Dispatcher double
 * that runs work at once. Carregar loads a check by code and requires that to succeed; Bipar sets
 * a barcode and scans it. The tests cover replacing a local copy that has no lines, resuming a
 * check, and giving a freed slot to a new product. Each test deletes the store file first, and the
 * shared collection keeps these tests apart from PacoteLocalTests.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Coletor.LocalData;
using Coletor.MV;
using Coletor.View;
using Coruja.Model;
using Xunit;

namespace Coletor.Tests
{
    /// <summary>
    /// PacoteViewModel with the local store and the order service stand-in, as the check screen
    /// drives it; every test starts from an empty store.
    /// </summary>
    [Collection("PacoteLocal.xml")]
    public class PacoteViewModelTests
    {
        private readonly PacoteLocal pacoteLocal = new PacoteLocal();
        private readonly Dispatcher dispatcher = new Dispatcher();

        public PacoteViewModelTests()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PacoteLocal.xml"));
        }

        private PacoteViewModel Carregar(string codigo)
        {
            var viewModel = new PacoteViewModel();
            viewModel.Pacote.Codigo = codigo;
            Assert.False(viewModel.AtualizarPacote(dispatcher).HasErrors());
            return viewModel;
        }

        private static int Bipar(PacoteViewModel viewModel, string codigoBarra)
        {
            viewModel.CodigoBarra = codigoBarra;
            return viewModel.AtualizarItens();
        }

        [Fact]
        public void ALocalCopyWithoutLinesIsReplacedByTheOrderAndResumedLater()
        {
            // A local copy of PED1001 with no lines, which the load must replace with the order's
            // lines.
            pacoteLocal.CriarPacote(new PacoteLocalModel() { Codigo = "PED1001", NFSaida = "000101" });

            var primeira = Carregar("PED1001");
            // Scanning a barcode that is on the order must give 0 from AtualizarItens.
            Assert.Equal(0, Bipar(primeira, "7891000000038"));
            // A second view model loading the same code must resume the saved check instead of
            // starting a new one.
            var retomada = Carregar("PED1001");

            Assert.Equal(4, primeira.Itens.Count);
            Assert.True(primeira.IsSelected);
            // Same local Id, and the CAL02 count of 1 and the scanned total of 1 come back from
            // the store.
            Assert.Equal(primeira.Pacote.IdPacoteAberto, retomada.Pacote.IdPacoteAberto);
            Assert.Equal(1, retomada.Itens.Single(c => c.Codigo == "CAL02").QtdeValidado);
            Assert.Equal(1, retomada.QtdeBipado);
        }

        [Fact]
        public void AFreedSlotGoesToTheNewProduct()
        {
            // Only one slot, so the second product scanned finds none free.
            pacoteLocal.SalvarEnderecoConfig(new EnderecoConfigModel() { QtdeEnd = 1, TipoId = 1 });
            // The dialog double picks the first product that holds a slot and reports it cleared.
            EnderecoCleanView.Escolha = escolha =>
            {
                escolha.ProdutoModelSelected = escolha.ItensEndereco.First();
                escolha.Cleaned = true;
            };
            var viewModel = Carregar("PED1001");

            Bipar(viewModel, "7891000000038");
            Bipar(viewModel, "7891000000045");

            Assert.Null(viewModel.Itens.Single(c => c.Codigo == "CAL02").Endereco);
            // CAL02 takes slot 001 when scanned first; MEI03 then finds no free slot, the dialog
            // frees CAL02's slot, and MEI03 gets 001.
            Assert.Equal("001", viewModel.Itens.Single(c => c.Codigo == "MEI03").Endereco);
        }
    }
}
