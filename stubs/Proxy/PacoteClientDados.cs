using System.Collections.Generic;
using Coruja.Model;

namespace Proxy
{
    /// <summary>
    /// Stand-in data of the order service, kept in PacoteClient.xml: the orders with their lines,
    /// the products known by barcode, the saved boxes and the finished checks.
    /// </summary>
    public class PacoteClientDados
    {
        public PacoteClientDados()
        {
            Pedidos = new List<PedidoModel>();
            Produtos = new List<ProdutoModel>();
            Caixas = new List<PedidoModel>();
            Finalizados = new List<PedidoModel>();
        }

        public List<PedidoModel> Pedidos { get; set; }
        public List<ProdutoModel> Produtos { get; set; }
        public List<PedidoModel> Caixas { get; set; }
        public List<PedidoModel> Finalizados { get; set; }
        public int UltimaCaixa { get; set; }
    }
}
