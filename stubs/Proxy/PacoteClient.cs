using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Coruja.Model;
using Utility.Comunication;

namespace Proxy
{
    /// <summary>
    /// Stand-in for the client of the order service, which can't be had here. It answers from the
    /// file PacoteClient.xml beside the program (see PacoteClientDados) and writes what it saves
    /// back to that file, so saved boxes outlive a restart.
    /// </summary>
    public class PacoteClient
    {
        private static readonly string Arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PacoteClient.xml");

        /// <summary>
        /// The header, without lines, of the order whose Codigo or NFSaida is the given Codigo, or
        /// of the box saved under that number.
        /// </summary>
        public MessageResponse<PedidoModel> GetPedidoRomaneio(PedidoModel pedido)
        {
            return Executar<PedidoModel>(false, (dados, resp) =>
            {
                var achado = dados.Pedidos.FirstOrDefault(c => c.Codigo == pedido.Codigo || c.NFSaida == pedido.Codigo)
                    ?? dados.Caixas.FirstOrDefault(c => c.Caixa == pedido.Codigo);
                if (achado == null)
                {
                    resp.Exceptions.Add(new MessageResponseException("Pedido " + pedido.Codigo + " não encontrado.", ResponseKind.Error));
                    return null;
                }
                achado.Itens = null;
                return achado;
            });
        }

        /// <summary>
        /// The lines of the saved box Caixa, with their counts, or else of the order Codigo.
        /// </summary>
        public MessageResponse<List<ProdutoModel>> GetItensPedidoRomaneio(PedidoModel pedido)
        {
            return Executar<List<ProdutoModel>>(false, (dados, resp) =>
            {
                var achado = string.IsNullOrEmpty(pedido.Caixa)
                    ? dados.Pedidos.FirstOrDefault(c => c.Codigo == pedido.Codigo)
                    : dados.Caixas.FirstOrDefault(c => c.Caixa == pedido.Caixa);
                if (achado == null)
                {
                    resp.Exceptions.Add(new MessageResponseException("Itens do pedido " + pedido.Codigo + " não encontrados.", ResponseKind.Error));
                    return null;
                }
                return achado.Itens;
            });
        }

        /// <summary>
        /// The products whose barcode is asked.
        /// </summary>
        public MessageResponse<List<ProdutoModel>> GetCodigodeBarra(List<string> codigos)
        {
            return Executar<List<ProdutoModel>>(false, (dados, resp) => dados.Produtos.Where(c => codigos.Contains(c.CodigoBarra)).ToList());
        }

        /// <summary>
        /// Keeps the box with its lines and counts under its Caixa when that box is saved already,
        /// else under the next box number. The answer carries Caixa and DataCad.
        /// </summary>
        public MessageResponse<PedidoModel> SalvarVendasProd(PedidoModel pedido)
        {
            return Executar<PedidoModel>(true, (dados, resp) =>
            {
                if (dados.Caixas.RemoveAll(c => c.Caixa == pedido.Caixa) == 0)
                {
                    dados.UltimaCaixa++;
                    pedido.Caixa = dados.UltimaCaixa.ToString();
                }
                pedido.DataCad = DateTime.Now;
                dados.Caixas.Add(pedido);
                return new PedidoModel() { Caixa = pedido.Caixa, DataCad = pedido.DataCad };
            });
        }

        /// <summary>
        /// Records the finished check with its user, version and totals.
        /// </summary>
        public MessageResponse<bool> FinalizarVendasProd(PedidoModel pedido)
        {
            return Executar<bool>(true, (dados, resp) =>
            {
                dados.Finalizados.Add(pedido);
                return true;
            });
        }

        /// <summary>
        /// Reads the data file, runs the call on it and, when asked, writes it back. A failure goes
        /// into the answer's Exceptions.
        /// </summary>
        private static MessageResponse<T> Executar<T>(bool gravar, Func<PacoteClientDados, MessageResponse<T>, T> chamada)
        {
            var resp = new MessageResponse<T>();
            try
            {
                var serializer = new XmlSerializer(typeof(PacoteClientDados));
                PacoteClientDados dados;
                using (var stream = File.OpenRead(Arquivo))
                {
                    dados = (PacoteClientDados)serializer.Deserialize(stream);
                }
                resp.Result = chamada(dados, resp);
                if (gravar)
                {
                    using (var stream = File.Create(Arquivo))
                    {
                        serializer.Serialize(stream, dados);
                    }
                }
            }
            catch (Exception ex)
            {
                resp.Exceptions.Add(new MessageResponseException(ex.Message, ResponseKind.Error));
            }
            return resp;
        }
    }
}
