using System.Collections.Generic;
using Coruja.Model;

namespace Coletor.LocalData
{
    /// <summary>
    /// What the local store file holds: the open checks, their lines and the slot settings.
    /// </summary>
    public class PacoteLocalDados
    {
        public PacoteLocalDados()
        {
            Pacotes = new List<PacoteLocalModel>();
            Itens = new List<PacoteItemLocalModel>();
        }

        public List<PacoteLocalModel> Pacotes { get; set; }
        public List<PacoteItemLocalModel> Itens { get; set; }
        public EnderecoConfigModel EnderecoConfig { get; set; }
    }
}
