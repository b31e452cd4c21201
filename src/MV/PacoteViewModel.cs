/*
 * Drives the packing check of one outgoing order on a scanner screen. AtualizarPacote loads the
 * order, either resuming a locally saved copy with its counted lines or fetching it through
 * PacoteClient and then saving a local copy. AtualizarItens counts each scanned barcode against
 * the lines in Itens, gives the line an address through getEndereco, and writes the new count to
 * the local store. Salvar sends the result. Scanning reads ConfConfig, and getEndereco reads
 * EnderecoConfig, so AtualizarPacote has to run first. Every change to Itens is followed by
 * AtualizarTotaisBipados, which rebuilds the running and per-order totals.
 */
using Coletor.LocalData;
using Coletor.View;
using Coruja.Enum;
using Coruja.Model;
using Proxy;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Utility.Comunication;
using Utility.Extensions;
using Utility.Sound;

namespace Coletor.MV
{
    public class PacoteViewModel : ViewModelBase
    {
        #region Constantes

        /// <summary>
        /// Compared with EnderecoConfig.TipoId in getEndereco. They decide whether lines share an
        /// address by product code (REFERENCIA) or by barcode (SKU).
        /// </summary>
        private const int REFERENCIA = 1;
        private const int SKU = 2;

        #endregion Constantes

        #region Variaveis

        /// <summary>
        /// The current order header. It is replaced as a whole when an order is loaded or
        /// cancelled, so never hold a reference to it across those calls.
        /// </summary>
        private PedidoModel _pacote;
        private string _codigoBarra;
        private string _erro;
        private bool _isSelected;
        /// <summary>
        /// The order lines. They are the single source for totals, address lookup, local
        /// persistence and the payload sent by Salvar.
        /// </summary>
        private ObservableCollection<ProdutoModel> _itens;
        private EnderecoTipoModel _enderecoTipoSelected;
        private ObservableCollection<EnderecoTipoModel> _enderecosTipos;
        private EnderecoConfigModel _enderecoConfig;
        private ConferenciaConfigModel _confConfig;
        /// <summary>
        /// Holds the sum of QtdeValidado and of QtdeValidado × Preco. Only AtualizarTotaisBipados
        /// writes these two fields.
        /// </summary>
        private int _qtdeBipado;
        private decimal _valorBipado;

        #endregion Variaveis
        public ObservableCollection<ProdutoModel> Itens
        {
            // The setter raises no change notification. Replace the collection only before
            // binding, or call NotifyItens afterwards.
            get { return _itens; }
            set { _itens = value; }
        }

        public ObservableCollection<ProdutoModel> ItensBipado
        {
            get
            {
                // Builds a new collection on every read, holding the lines with at least one
                // counted unit. Adding to it or removing from it leaves Itens unchanged.
                // getEndereco reads it several times, so each read filters again.
                return new ObservableCollection<ProdutoModel>(Itens.Where(c=>c.QtdeValidado>0).ToList());
            }
        }

        public ObservableCollection<EnderecoTipoModel> EnderecosTipos
        {
            get { return _enderecosTipos; }
            set { _enderecosTipos = value; }
        }

        #region Construtores

        public PacoteViewModel()
        {
            // Starts with an empty line list and a blank header, so a caller can set Pacote.Codigo
            // before calling AtualizarPacote.
            this.Itens = new ObservableCollection<ProdutoModel>();
            _pacote = new PedidoModel();
        }
        public PacoteViewModel(Dispatcher dispatcher)
        {
            // Same starting state as the parameterless constructor. The dispatcher is not kept;
            // methods that need one take it as a parameter.
            this.Itens = new ObservableCollection<ProdutoModel>();
            _pacote = new PedidoModel();
        }

        #endregion Construtores

        #region Propriedades

        public PedidoModel Pacote
        {
            get
            {
                return _pacote;
            }
            // Notifies only when the whole header is replaced. Changes to its members need
            // NotifyPacote.
            set
            {
                _pacote = value;
                notifyPropertyChanged("Pacote");
            }
        }
        public string CodigoBarra
        {
            get
            {
                return _codigoBarra;
            }
            set
            {
                _codigoBarra = value;
                notifyPropertyChanged("CodigoBarra");
            }
        }
        public string Erro
        {
            get
            {
                return _erro;
            }
            set
            {
                _erro = value;
                notifyPropertyChanged("Erro");
            }
        }
        public int QtdeBipado
        {
            get
            {
                return _qtdeBipado;
            }
            set
            {
                _qtdeBipado = value;
                notifyPropertyChanged("QtdeBipado");
            }
        }
        public decimal ValorBipado
        {
            get
            {
                return _valorBipado;
            }
            set
            {
                _valorBipado = value;
                notifyPropertyChanged("ValorBipado");
            }
        }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            // NotSelected and NotSelectedOrNotExecuting are computed from the same field, so all
            // three names are raised together to keep bindings consistent.
            set
            {
                _isSelected = value;
                notifyPropertyChanged("IsSelected");
                notifyPropertyChanged("NotSelected");
                notifyPropertyChanged("NotSelectedOrNotExecuting");
            }
        }
        public bool NotSelected
        {
            get
            {
                return !_isSelected;
            }
            // Writes the inverted value into the shared _isSelected field, so setting NotSelected
            // = true is the same as setting IsSelected = false.
            set
            {
                _isSelected = !value;
                notifyPropertyChanged("IsSelected");
                notifyPropertyChanged("NotSelected");
                notifyPropertyChanged("NotSelectedOrNotExecuting");
            }
        }
        public bool NotSelectedOrNotExecuting
        {
            get
            {
                // Also depends on Executing from the base class. Changes to Executing do not raise
                // this name, so ChangeNotSelectedOrNotExecuting must be called when it changes.
                return (this.NotSelected || this.Executing);
            }
        }
        public void ChangeNotSelectedOrNotExecuting()
        {
            notifyPropertyChanged("NotSelectedOrNotExecuting");
        }
        public EnderecoTipoModel EnderecoTipoSelected
        {
            get
            {
                return this._enderecoTipoSelected;
            }
            set
            {
                this._enderecoTipoSelected = value;
                this.OnPropertyChanged("EnderecoTipoSelected");
            }
        }
        public EnderecoConfigModel EnderecoConfig
        {
            get
            {
                return this._enderecoConfig;
            }
            set
            {
                this._enderecoConfig = value;
                this.OnPropertyChanged("EnderecoConfig");
            }
        }

        public ConferenciaConfigModel ConfConfig
        {
            get
            {
                return _confConfig;
            }
            // TipoEmbalagem is read on every scan and in atualizarProduto. It must be non-null
            // before any barcode is processed.
            set
            {
                _confConfig = value;
                notifyPropertyChanged("ConfConfig");
            }
        }

        #endregion Propriedades

        #region Métodos

        public void NotifyPacote()
        {
            notifyPropertyChanged("Pacote");
        }

        public void NotifyItens()
        {
            notifyPropertyChanged("Itens");
        }
        /// <summary>
        /// Loads the order named by Pacote.Codigo (and Pacote.Tipo) into Pacote and Itens. Changes
        /// to the bound collection go through the dispatcher. Success is signalled by an empty
        /// Exceptions list, not by Result, which is assigned only in the catch block.
        /// </summary>
        public MessageResponse<bool> AtualizarPacote(Dispatcher dispatcher)
        {
            MessageResponse<bool> _resp = new MessageResponse<bool>();
            try
            {
                this.ConfConfig = new ConferenciaConfigModel();
                // Reloads the conference settings from XML on every load, so edits to that file
                // take effect on the next order.
                this.ConfConfig = this.ConfConfig.AbrirXml(XmlExtensions.GetXmlConferenciaConfig());
                IsSelected = true;
                dispatcher.Invoke(new Action(() =>
                {
                    IsSelected = true;
                }));
                PacoteLocal pacoteLocal = new PacoteLocal();
                // The typed code is passed as both Codigo and NFSaida of the local query.
                var respPacote = pacoteLocal.GetPacote(new PacoteLocalModel() { Codigo = Pacote.Codigo, NFSaida = Pacote.Codigo });
                var respEndConfig = pacoteLocal.GetEnderecoConfig();
                // If no address configuration is stored, the previous EnderecoConfig stays in
                // place.
                if (respEndConfig.Result != null)
                {
                    EnderecoConfig = respEndConfig.Result;
                }
                // A local package is resumed only when it also has at least one saved item. A
                // local header with no items is dropped, and the order is fetched as if there were
                // no local copy.
                bool retomado = false;
                // An Id above zero marks a header that exists in the local store.
                if (respPacote.Result != null && respPacote.Result.Id > 0)
                {
                    var respLI = pacoteLocal.GetPacoteAbertoItens(new PacoteItemLocalModel() { PacoteId = respPacote.Result.Id, NF_Saida = respPacote.Result.NFSaida });
                    if (respLI.Result != null && respLI.Result.Count > 0)
                    {
                        retomado = true;
                        // The local header is copied field by field into a new PedidoModel.
                        // ClienteEntrega takes the Cliente value, and IdPacoteAberto links the
                        // header to its stored row so later scans are saved against it.
                        var _pct = respPacote.Result;
                        Pacote = new PedidoModel();
                        Pacote.Caixa = _pct.Caixa;
                        Pacote.Cliente = _pct.Cliente;
                        Pacote.ClienteEntrega = _pct.Cliente;
                        Pacote.Codigo = _pct.Codigo;
                        Pacote.NFSaida = _pct.NFSaida;
                        Pacote.Filial = _pct.Filial;
                        Pacote.IdPacoteAberto = _pct.Id;
                        Pacote.Moeda = _pct.Moeda;
                        Pacote.TabelaPrecoCodigo = _pct.TabelaPreco;
                        Pacote.TabelaPreco = _pct.TabelaPrecoDesc;
                        Pacote.Transportadora = _pct.Transportadora;
                        // Itens is bound to the UI, so it is cleared and refilled on the
                        // dispatcher thread. Totals are rebuilt there too, once all lines are in
                        // place.
                        dispatcher.Invoke(new Action(() =>
                        {
                            Itens.Clear();
                            foreach (var pctItem in respLI.Result)
                            {
                                ProdutoModel prod = new ProdutoModel();
                                prod.Caixa = pctItem.Caixa;
                                prod.Codigo = pctItem.Produto;
                                prod.CodigoBarra = pctItem.CodigoBarra;
                                prod.Cor = pctItem.CorDesc;
                                prod.CorCodigo = pctItem.Cor;
                                prod.Descricao = pctItem.ProdutoDesc;
                                prod.NFSaida = pctItem.NF_Saida;
                                prod.Pedido = pctItem.Pedido;
                                prod.Qtde = pctItem.Qtde;
                                prod.QtdeEmbalagem = pctItem.QtdeEmbalagem;
                                prod.QtdeValidado = pctItem.QtdeValidado;
                                prod.Tamanho = pctItem.TamanhoDesc;
                                prod.TamanhoOrder = pctItem.Tamanho;
                                prod.Preco = pctItem.Preco;
                                prod.Endereco = pctItem.Endereco;
                                prod.ItemImpressao = pctItem.ItemImpressao;
                                Itens.Add(prod);
                            }
                            AtualizarTotaisBipados();
                        }));
                    }
                    else
                    {
                        // Removes the empty local header, so the next load does not find it again.
                        pacoteLocal.ApagarPacoteAberto(respPacote.Result);
                    }
                }
                if (!retomado)
                {
                    // Kept so Tipo can be restored if the remote lookup fails.
                    int tipoPacoteOriginal = Pacote.Tipo;
                    PacoteClient pClient = new PacoteClient();
                    var resp = pClient.GetPedidoRomaneio(Pacote);
                    if (!resp.HasErrors() && resp.Result != null)
                    {
                        // Carries the local link into the fetched header, which replaces Pacote on
                        // the next lines.
                        resp.Result.IdPacoteAberto = Pacote.IdPacoteAberto;
                        // For Tipo 2 the typed code is a box code. It is stored as Caixa, and Tipo
                        // 2 is kept on the fetched header so GetItensPedidoRomaneio receives it.
                        // Only after that fetch is Tipo reset to 0.
                        if (Pacote.Tipo == 2)
                        {
                            resp.Result.Caixa = Pacote.Codigo;
                            resp.Result.Tipo = Pacote.Tipo;
                        }
                        Pacote = resp.Result;
                        var respItens = pClient.GetItensPedidoRomaneio(Pacote);
                        Pacote.Tipo = 0;
                        dispatcher.Invoke(new Action(() =>
                        {
                            Itens.Clear();
                            if (respItens.Result != null)
                            {
                                // Lines are shown sorted by product code, then colour, then size
                                // order.
                                foreach (var par in respItens.Result.OrderBy(c=>c.Codigo).ThenBy(c=>c.Cor).ThenBy(c=>c.TamanhoOrder))
                                {
                                    Itens.Add(par);
                                }
                                IsSelected = true;
                                Pacote.Codigo = resp.Result.Codigo;
                            }
                        }));

                        // If the item fetch fails, the header stays loaded, but the code is
                        // blanked and the screen is deselected. No local copy is created.
                        if (respItens.HasErrors())
                        {
                            _resp.Exceptions.AddRange(respItens.Exceptions);
                            dispatcher.Invoke(new Action(() =>
                            {
                                Pacote.Codigo = "";
                                IsSelected = false;
                            }));
                        }
                        else
                        {
                            AtualizarTotaisBipados();
                            // A local copy is made only for an order not yet linked. The header is
                            // saved first, then every line with its current counts, so a later
                            // AtualizarPacote can resume it.
                            if (Pacote.IdPacoteAberto <= 0)
                            {
                                var pctResponse = pacoteLocal.CriarPacote(new PacoteLocalModel()
                                {
                                    Caixa = Pacote.Caixa != null ? Pacote.Caixa : "",
                                    NFSaida = Pacote.NFSaida,
                                    Usuario = UsuarioLogado.Login,
                                    Codigo = Pacote.Codigo,
                                    Cliente = Pacote.Cliente,
                                    Filial = Pacote.Filial,
                                    Moeda = Pacote.Moeda,
                                    TabelaPreco = Pacote.TabelaPrecoCodigo,
                                    TabelaPrecoDesc = Pacote.TabelaPreco,
                                    Transportadora = Pacote.Transportadora,
                                });
                                // The local Id is set only after all lines are saved. Until then,
                                // scans are not persisted, because AtualizarItens checks
                                // IdPacoteAberto > 0.
                                if (!pctResponse.HasErrors() && pctResponse.Result != null && pctResponse.Result.Id > 0)
                                {
                                    foreach (var item in Itens)
                                    {
                                        PacoteItemLocalModel loc = new PacoteItemLocalModel();
                                        loc.Caixa = item.Caixa;
                                        loc.Cor = item.CorCodigo;
                                        loc.NF_Saida = item.NFSaida;
                                        loc.PacoteId = pctResponse.Result.Id;
                                        loc.Pedido = item.Pedido;
                                        loc.Produto = item.Codigo;
                                        loc.QtdeValidado = item.QtdeValidado;
                                        loc.Qtde = item.Qtde;
                                        loc.CorDesc = item.Cor;
                                        loc.ProdutoDesc = item.Descricao;
                                        loc.QtdeEmbalagem = item.QtdeEmbalagem;
                                        loc.Tamanho = item.TamanhoOrder;
                                        loc.TamanhoDesc = item.Tamanho;
                                        loc.CodigoBarra = item.CodigoBarra;
                                        loc.Preco = item.Preco;
                                        loc.ItemImpressao = item.ItemImpressao;
                                        pacoteLocal.SalvarItem(loc);
                                    }
                                    dispatcher.Invoke(new Action(() =>
                                    {
                                        Pacote.IdPacoteAberto = pctResponse.Result.Id;
                                    }));
                                }
                            }
                        }
                    }
                    else
                    {
                        // The lookup's own errors are kept, and a "not found" message is added
                        // after them.
                        _resp.Exceptions.AddRange(resp.Exceptions);
                        _resp.Exceptions.Add(new MessageResponseException("Pacote não encontrado", ResponseKind.Error));
                        dispatcher.Invoke(new Action(() =>
                        {
                            Pacote.Codigo = "";
                            // Restores the Tipo the caller set, so a retry uses the same lookup
                            // mode.
                            Pacote.Tipo = tipoPacoteOriginal;
                            IsSelected = false;
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // This reset runs on the calling thread, not through the dispatcher as the other
                // resets do.
                _resp.Exceptions.Add(new MessageResponseException(ex.Message, ResponseKind.Error));
                _resp.Result = false;
                Pacote.Codigo = "";
                IsSelected = false;
            }
            return _resp;
        }

        /// <summary>
        /// Counts the code in CodigoBarra. It returns 0 when a line was counted, including a new
        /// line for an unregistered EAN-13, and 2 when nothing was counted (empty or invalid code).
        /// Every path that sets existeProdutoBipado also sets bipou, so 1 does not come out of this
        /// method. Totals are rebuilt on every path.
        /// </summary>
        public int AtualizarItens(System.Windows.Window window = null)
        {
            bool existeProdutoBipado = false;
            bool bipou = false;
            // Only the first selected line and the first line flagged as an error are reset.
            // Scanning marks at most one line each time.
            var existeSelected = Itens.Where(c=>c.IsSelected).FirstOrDefault();
            if (existeSelected != null)
            {
                existeSelected.IsSelected = false;
            }
            var existeErro = Itens.Where(c => c.IsErro).FirstOrDefault();
            if (existeErro != null)
            {
                existeErro.IsErro = false;
            }
            if (!string.IsNullOrEmpty(CodigoBarra))
            {
                // Both sides are trimmed. If several lines share the barcode, only the first in
                // list order is counted, because of the break below.
                foreach (var prod in Itens.Where(c => c.CodigoBarra.Trim() == CodigoBarra.Trim()))
                {
                    if (!bipou)
                    {
                        // The increment is 1, or the line's QtdeEmbalagem when packaging is
                        // Multiplo and that value is positive. Example: QtdeEmbalagem 6 and
                        // QtdeValidado 12 give 18. The result is not checked against Qtde, so
                        // counts can go past the ordered quantity.
                        int qtdeProducao = 1;
                        if (ConfConfig.TipoEmbalagem == TipoEmbalagemEnum.Multiplo)
                        {
                            if (prod.QtdeEmbalagem > 0)
                            {
                                qtdeProducao = prod.QtdeEmbalagem;
                            }
                        }
                        prod.IsSelected = true;
                        int qtdeBipado = prod.QtdeValidado + qtdeProducao;
                        #region Som
                        Beep.AssincronoBeep(TypeSound.Even);
                        #endregion
                        #region Endereço

                        // The address is worked out before QtdeValidado changes. On a line's first
                        // scan, that line is therefore not yet in ItensBipado when getEndereco
                        // searches it.
                        var end = getEndereco(prod, window);
                        if (end != null)
                        {
                            // A null address, such as a cancelled clean-up dialog, leaves the
                            // line's existing address in place. The saved item below still
                            // receives the null.
                            prod.Endereco = end;
                        }
                        #endregion
                        prod.QtdeValidado = qtdeBipado;
                        CodigoBarra = "";
                        bipou = true;
                        // Persisted only when the order has a local copy. NF_Saida is filled from
                        // Pacote.Codigo.
                        if (Pacote.IdPacoteAberto > 0)
                        {
                            PacoteLocal pacoteLocal = new PacoteLocal();
                            pacoteLocal.SalvarItem(new PacoteItemLocalModel()
                            {
                                Cor = prod.CorCodigo,
                                CodigoBarra = prod.CodigoBarra,
                                NF_Saida = Pacote.Codigo,
                                Caixa = prod.Caixa,
                                PacoteId = Pacote.IdPacoteAberto,
                                Pedido = prod.Pedido,
                                Produto = prod.Codigo,
                                QtdeValidado = prod.QtdeValidado,
                                Tamanho = prod.TamanhoOrder,
                                Endereco = end
                            });
                        }
                        existeProdutoBipado = true;
                        if (bipou)
                        {
                            break;
                        }
                    }
                }
                // No line matched. A valid EAN-13 becomes a placeholder line with Qtde 0 and no
                // product code, so its whole count lies beyond the order. atualizarProduto can
                // later fill in the product data from the barcode.
                if (!existeProdutoBipado && !bipou)
                {
                    if (CodigoBarra.ValidacaoEAN13())
                    {
                        ProdutoModel prodMod = new ProdutoModel();
                        prodMod.CodigoBarra = CodigoBarra;
                        prodMod.Caixa = "";
                        prodMod.ChaveNFE = Pacote.Codigo;
                        prodMod.Codigo = "";
                        prodMod.Cor = "";
                        prodMod.CorCodigo = "";
                        prodMod.Descricao = "Produto não cadastrado.";
                        prodMod.Grade = "";
                        prodMod.ItemImpressao = "----";
                        prodMod.NFSaida = Pacote.NFSaida;
                        prodMod.Pedido = "";
                        prodMod.Peso = 0m;
                        prodMod.Preco = 0m;
                        prodMod.Qtde = 0;
                        prodMod.QtdeEmbalagem = 1;
                        prodMod.Tamanho = "";
                        prodMod.TamanhoOrder = 0;
                        prodMod.IsSelected = true;
                        this.Itens.Add(prodMod);
                        this.Erro = "Produto não participante da nota fiscal – Atenção a quantidade de múltiplo.";
                        // The placeholder's QtdeEmbalagem was just set to 1, so the first scan
                        // adds 1 whatever ConfConfig.TipoEmbalagem says. Later scans of the same
                        // code match this line in the loop above and follow the normal rule.
                        int qtdeProducao = prodMod.QtdeValidado + (prodMod.QtdeEmbalagem > 0 ? prodMod.QtdeEmbalagem : 1);
                        #region Som
                        Beep.AssincronoBeep(TypeSound.Even);
                        #endregion
                        #region Endereço
                        var end = getEndereco(prodMod, window);
                        if (end != null)
                        {
                            prodMod.Endereco = end;
                        }
                        #endregion
                        prodMod.QtdeValidado = qtdeProducao;
                        CodigoBarra = "";
                        bipou = true;
                        if (Pacote.IdPacoteAberto > 0)
                        {
                            PacoteLocal pacoteLocal = new PacoteLocal();
                            // Unlike a normal scan, descriptions and ItemImpressao are saved too.
                            // A resumed order can show the placeholder only from what the store
                            // holds.
                            pacoteLocal.SalvarItem(new PacoteItemLocalModel()
                            {
                                Cor = prodMod.CorCodigo,
                                CodigoBarra = prodMod.CodigoBarra,
                                CorDesc = prodMod.Cor,
                                TamanhoDesc = prodMod.Tamanho,
                                ProdutoDesc = prodMod.Descricao,
                                NF_Saida = Pacote.Codigo,
                                Caixa = prodMod.Caixa,
                                PacoteId = Pacote.IdPacoteAberto,
                                Pedido = prodMod.Pedido,
                                Produto = prodMod.Codigo,
                                QtdeValidado = prodMod.QtdeValidado,
                                Tamanho = prodMod.TamanhoOrder,
                                ItemImpressao = prodMod.ItemImpressao,
                                Endereco = end
                            });
                        }
                        existeProdutoBipado = true;
                    }
                    else
                    {
                        // Nothing is added for a code that fails EAN-13 validation, and
                        // CodigoBarra is left as typed.
                        Erro = "Codigo de barra inválido.";
                    }
                }
            }
            if (existeProdutoBipado)
            {
                CodigoBarra = "";
            }
            AtualizarTotaisBipados();
            return bipou ? 0 : existeProdutoBipado ? 1 : 2;
        }

        /// <summary>
        /// A variant of AtualizarItens with no address handling and no placeholder lines. A count
        /// is accepted only up to Qtde. Example: Qtde 10, QtdeValidado 8, increment 3 gives 11, so
        /// the line is flagged IsErro, not counted, and the method returns 1. Unknown codes return
        /// 2.
        /// </summary>
        public int AtualizarItensOLD()
        {
            List<ProdutoModel> listaProd = new List<ProdutoModel>();
            bool existeProdutoBipado = false;
            bool bipou = false;
            var existeSelected = Itens.Where(c => c.IsSelected).FirstOrDefault();
            if (existeSelected != null)
            {
                existeSelected.IsSelected = false;
            }
            var existeErro = Itens.Where(c => c.IsErro).FirstOrDefault();
            if (existeErro != null)
            {
                existeErro.IsErro = false;
            }
            foreach (var prod in Itens)
            {
                // The scanned code is not trimmed here, only the line's barcode. The loop goes on
                // after a refused match, so a later line with the same barcode can still take the
                // count.
                if (prod.CodigoBarra.Trim() == CodigoBarra && !bipou)
                {
                    int qtdeProducao = 1;
                    if (ConfConfig.TipoEmbalagem == TipoEmbalagemEnum.Multiplo)
                    {
                        if (prod.QtdeEmbalagem > 0)
                        {
                            qtdeProducao = prod.QtdeEmbalagem;
                        }
                    }
                    prod.IsSelected = true;
                    int qtdeBipado = prod.QtdeValidado + qtdeProducao;
                    // The Even sound plays while below the ordered quantity, and the Ok sound when
                    // it is reached exactly. Over-count only sets the error flag.
                    if (qtdeBipado < prod.Qtde)
                    {
                        Beep.AssincronoBeep(TypeSound.Even);
                    }
                    else if (qtdeBipado == prod.Qtde)
                    {
                        Beep.AssincronoBeep(TypeSound.Ok);
                    }
                    else
                    {
                        prod.IsErro = true;
                    }
                    if (qtdeBipado <= prod.Qtde)
                    {
                        prod.QtdeValidado = qtdeBipado;
                        CodigoBarra = "";
                        bipou = true;
                        if (Pacote.IdPacoteAberto > 0)
                        {
                            PacoteLocal pacoteLocal = new PacoteLocal();
                            // Unlike AtualizarItens, the stored item gets no barcode, box or
                            // address.
                            pacoteLocal.SalvarItem(new PacoteItemLocalModel()
                            {
                                Cor = prod.CorCodigo,
                                NF_Saida = Pacote.Codigo,
                                PacoteId = Pacote.IdPacoteAberto,
                                Pedido = prod.Pedido,
                                Produto = prod.Codigo,
                                QtdeValidado = prod.QtdeValidado,
                                Tamanho = prod.TamanhoOrder,
                            });
                        }
                    }
                    existeProdutoBipado = true;
                }
                listaProd.Add(prod);
            }
            if (existeProdutoBipado)
            {
                CodigoBarra = "";
            }
            // Itens is rebuilt in its original order from the copy taken during the loop, which
            // raises reset and add notifications for every line.
            Itens.Clear();
            foreach (var prod in listaProd)
            {
                Itens.Add(prod);
            }
            AtualizarTotaisBipados();
            return bipou ? 0 : existeProdutoBipado ? 1 : 2;
        }

        /// <summary>
        /// QtdeBipado and ValorBipado come from counted units. The header totals come from ordered,
        /// excess and missing quantities, each valued at Preco. Example: lines (Qtde 10,
        /// QtdeValidado 4, Preco 2.5) and (Qtde 0, QtdeValidado 1, Preco 0) give QtdeBipado 5,
        /// ValorBipado 10, Pacote.Qtde 10 and Pacote.Valor 25.
        /// </summary>
        public void AtualizarTotaisBipados()
        {
            if (Itens != null && Itens.Count > 0)
            {
                QtdeBipado = Itens.Sum(c=>c.QtdeValidado);
                ValorBipado = Itens.Sum(c => c.QtdeValidado*c.Preco);
                if (Pacote != null)
                {
                    Pacote.Qtde = Itens.Sum(c => c.Qtde);
                    Pacote.Valor = Itens.Sum(c => c.Qtde * c.Preco);
                    Pacote.QtdeExcesso = Itens.Sum(c => c.Excesso);
                    Pacote.ValorExcesso = Itens.Sum(c => c.Excesso * c.Preco);
                    Pacote.QtdeFalta = Itens.Sum(c => c.Falta);
                    Pacote.ValorFalta = Itens.Sum(c => c.Falta * c.Preco);
                }
            }
            else
            {
                // With no lines, every total is zeroed instead of left at its previous value.
                QtdeBipado = 0;
                ValorBipado = 0m;
                if (Pacote != null)
                {
                    Pacote.Qtde = 0;
                    Pacote.Valor = 0m;
                    Pacote.QtdeExcesso = 0;
                    Pacote.ValorExcesso = 0m;
                    Pacote.QtdeFalta = 0;
                    Pacote.ValorFalta = 0m;
                }
            }
        }

        /// <summary>
        /// Deletes the local copy by IdPacoteAberto, which is 0 when the order was never linked. It
        /// then resets header, lines, selection, code and totals on the dispatcher thread.
        /// </summary>
        public void CancelarPacote(Dispatcher dispatcher)
        {
            PacoteLocal pacoteLocal = new PacoteLocal();
            var pctResponse = pacoteLocal.ApagarPacoteAberto(new PacoteLocalModel()
            {
                Id = Pacote.IdPacoteAberto,
            });
            dispatcher.Invoke(new Action(() =>
            {
                Pacote = new PedidoModel();
                Itens.Clear();
                IsSelected = false;
                CodigoBarra = "";
                QtdeBipado = 0;
                ValorBipado = 0m;
            }));
        }

        public MessageResponse<bool> Salvar()
        {
            var _resp = new MessageResponse<bool>();
            // Pacote.Itens is rebuilt from Itens on every call, so it always matches the screen at
            // the time of saving.
            Pacote.Itens = new List<ProdutoModel>();
            Pacote.Usuario = UsuarioLogado.Login;
            foreach (var item in Itens)
            {
                Pacote.Itens.Add(item);
            }
            // At least one counted unit is required. Otherwise nothing is sent, and Result is
            // false with an error.
            if (Pacote.Itens.Sum(c => c.QtdeValidado) > 0)
            {
                PacoteClient pClient = new PacoteClient();
                var resp = pClient.SalvarVendasProd(Pacote);
                if (resp.HasErrors())
                {
                    _resp.Result = false;
                    _resp.Exceptions.AddRange(resp.Exceptions);
                    return _resp;
                }
                else
                {
                    // Box and date come from the response only when it carries a non-empty box.
                    // Otherwise the header keeps its current values.
                    if (resp.Result != null && (!string.IsNullOrEmpty(resp.Result.Caixa)))
                    {
                        Pacote.Caixa = resp.Result.Caixa;
                        Pacote.DataCad = resp.Result.DataCad;
                    }
                    _resp.Result = true;
                }
            }
            else
            {
                _resp.Result = false;
                _resp.Exceptions.Add(new MessageResponseException("Nenhum produto foi adicionado na caixa", ResponseKind.Error));
            }
            return _resp;
        }

        /// <summary>
        /// Returns the address for a line. "0000" means addressing is off (QtdeEnd not positive).
        /// The line's own address is returned if it has one, and null if there are no lines.
        /// Otherwise an address is reused from a counted line of the same product or barcode, or
        /// the next free number is issued. null can also mean the clean-up dialog gave nothing
        /// back.
        /// </summary>
        public string getEndereco(ProdutoModel produto, System.Windows.Window window = null)
        {
            if (this.EnderecoConfig.QtdeEnd > 0)
            {
                if (produto.Endereco == null)
                {
                    if (Itens != null && Itens.Count > 0)
                    {
                        if (EnderecoConfig.TipoId == REFERENCIA)
                        {
                            // Under REFERENCIA, every counted line with the same product code
                            // shares one address.
                            var enderecoSearch = ItensBipado.Where(c => (c.Endereco != null) && (c.Codigo == produto.Codigo)).FirstOrDefault();
                            if (enderecoSearch != null)
                            {
                                return enderecoSearch.Endereco;
                            }
                        }
                        else if (EnderecoConfig.TipoId == SKU)
                        {
                            // Under SKU, sharing is by trimmed barcode.
                            var enderecoSearch = ItensBipado.Where(c => c.Endereco != null && (c.CodigoBarra.Trim() == produto.CodigoBarra.Trim())).FirstOrDefault();
                            if (enderecoSearch != null)
                            {
                                return enderecoSearch.Endereco;
                            }
                        }
                        if (ItensBipado.Where(c => c.Endereco != null).Count() > 0)
                        {
                            // Addresses must be numeric strings for Convert.ToInt32. Example:
                            // counted addresses 1 and 4 give 5. If QtdeEnd is 4, then 5 is over
                            // the limit and the clean-up dialog opens.
                            int maxEnd = ItensBipado.Where(c => c.Endereco != null).Max(c => Convert.ToInt32(c.Endereco));
                            maxEnd++;
                            if (maxEnd <= EnderecoConfig.QtdeEnd)
                            {
                                return maxEnd.CompleteNumero(3);
                            }
                            else
                            {
                                // A modal dialog that lets the user free an address. It works on
                                // the same Itens collection and uses the configured sharing mode.
                                var ecv = new EnderecoCleanView();
                                ecv.Topmost = true;
                                if (window != null)
                                {
                                    ecv.Owner = window;
                                }
                                ecv.viewModel.Itens = this.Itens;
                                ecv.viewModel.Tipo = EnderecoConfig.TipoId;
                                ecv.alterDisplayMember();
                                ecv.ShowDialog();
                                if (ecv.viewModel.Cleaned && ecv.viewModel.ProdutoModelSelected != null)
                                {
                                    // Read before the loops below clear it on the selected line too.
                                    var enderecoLimpo = ecv.viewModel.ProdutoModelSelected.Endereco;
                                    // Clears the chosen address from every line sharing its
                                    // product code or barcode, following the dialog's Tipo. The
                                    // freed address then goes to the scanned line.
                                    if (ecv.viewModel.Tipo == REFERENCIA)
                                    {
                                        foreach (var item in Itens.Where(c => c.Codigo == ecv.viewModel.ProdutoModelSelected.Codigo))
                                        {
                                            item.Endereco = null;
                                        }
                                    }
                                    else
                                    {
                                        foreach (var item in Itens.Where(c => c.CodigoBarra == ecv.viewModel.ProdutoModelSelected.CodigoBarra))
                                        {
                                            item.Endereco = null;
                                        }
                                    }
                                    return enderecoLimpo;
                                }
                                // The dialog closed without a clean-up. The caller keeps the
                                // line's current address.
                                return null;
                            }
                        }
                        else
                            return 1.CompleteNumero(3);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // A line keeps the address it already has, so repeat scans do not move it.
                    return produto.Endereco;
                }
            }
            return "0000";
        }

        public void atualizarProduto()
        {
            // Collects the trimmed barcodes of lines without a product code, which are the
            // placeholders made by AtualizarItens. The client is called even when the list is
            // empty.
            List<string> skus = Itens.Where(c => string.IsNullOrEmpty(c.Codigo)).Select(c => c.CodigoBarra.Trim()).ToList();
            PacoteClient pCli = new PacoteClient();
            var resp = pCli.GetCodigodeBarra(skus);
            if (resp.Result != null)
            {
                foreach (var i in resp.Result)
                {
                    // Every line with the returned barcode is updated, compared after trimming.
                    List<ProdutoModel> prods = Itens.Where(c => c.CodigoBarra.Trim() == i.CodigoBarra.Trim()).ToList();
                    foreach (var item in prods)
                    {
                        int qtdeProducao = 1;
                        if (ConfConfig.TipoEmbalagem == TipoEmbalagemEnum.Multiplo)
                        {
                            if (i.QtdeEmbalagem > 0)
                            {
                                qtdeProducao = i.QtdeEmbalagem;
                            }
                        }
                        item.Codigo = i.Codigo;
                        item.Descricao = i.Descricao;
                        item.Cor = i.Cor;
                        item.CorCodigo = i.CorCodigo;
                        item.Tamanho = i.Tamanho;
                        item.TamanhoOrder = i.TamanhoOrder;
                        item.QtdeEmbalagem = i.QtdeEmbalagem;
                        // The count is multiplied by the packaging multiple under Multiplo.
                        // Example: 3 scans and QtdeEmbalagem 6 give 18. Totals are not rebuilt
                        // here, so AtualizarTotaisBipados is needed for QtdeBipado and ValorBipado
                        // to reflect the new count.
                        item.QtdeValidado = item.QtdeValidado * qtdeProducao;
                    }

                }
            }
        }

        #endregion Métodos
    }
}
