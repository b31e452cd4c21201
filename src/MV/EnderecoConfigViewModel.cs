/*
 * Loads the slot settings from the local store when it is built, offers the two slot types to pick
 * from, and saves the edited settings back through Salvar. If the store can't be read,
 * EnderecoConfig still gets the defaults and the error texts go into Erro.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Coletor.LocalData;
using Coruja.Model;
using Utility.Comunication;

namespace Coletor.MV
{
    /// <summary>
    /// The slot settings as saved in the local store: how many slots and their type.
    /// </summary>
    public class EnderecoConfigViewModel : ViewModelBase
    {
        private EnderecoConfigModel _enderecoConfig;
        private string _erro;

        public EnderecoConfigViewModel()
        {
            // Read failures don't throw; they come back in resp.Exceptions and are joined into
            // Erro, one per line.
            var resp = new PacoteLocal().GetEnderecoConfig();
            EnderecoConfig = resp.Result;
            if (resp.HasErrors())
            {
                Erro = string.Join(Environment.NewLine, resp.Exceptions.Select(c => c.Description));
            }
        }

        public List<EnderecoTipoModel> EnderecosTipos
        {
            get
            {
                // A new list is built on each read; each Id is a TipoId, 1 for product code and 2
                // for barcode.
                return new List<EnderecoTipoModel>()
                {
                    new EnderecoTipoModel() { Id = 1, Descricao = "Referência" },
                    new EnderecoTipoModel() { Id = 2, Descricao = "SKU" },
                };
            }
        }

        public EnderecoConfigModel EnderecoConfig
        {
            get
            {
                return _enderecoConfig;
            }
            set
            {
                _enderecoConfig = value;
                notifyPropertyChanged("EnderecoConfig");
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

        public MessageResponse<bool> Salvar()
        {
            // Rewrites the whole store file; a failure comes back in the answer's Exceptions
            // rather than being thrown.
            return new PacoteLocal().SalvarEnderecoConfig(EnderecoConfig);
        }
    }
}
