using System;
using System.Collections.Generic;

namespace Coruja.Model
{
    /// <summary>
    /// An order (or a box saved from it) as the order service sends it: the header, the totals of
    /// the check and, where asked, its lines.
    /// </summary>
    public class PedidoModel
    {
        public string Codigo { get; set; }
        public string NFSaida { get; set; }
        public string Caixa { get; set; }
        public string Cliente { get; set; }
        public string ClienteEntrega { get; set; }
        public string Filial { get; set; }
        public string Moeda { get; set; }
        public string TabelaPrecoCodigo { get; set; }
        public string TabelaPreco { get; set; }
        public string Transportadora { get; set; }
        public string Usuario { get; set; }
        public string Pedidos { get; set; }
        public string Versao { get; set; }
        public int Tipo { get; set; }
        public int IdPacoteAberto { get; set; }
        public int Qtde { get; set; }
        public int QtdeExcesso { get; set; }
        public int QtdeFalta { get; set; }
        public decimal Valor { get; set; }
        public decimal ValorExcesso { get; set; }
        public decimal ValorFalta { get; set; }
        public DateTime DataCad { get; set; }
        public List<ProdutoModel> Itens { get; set; }
    }
}
