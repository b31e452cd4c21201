using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Coruja.Model;
using Utility.Comunication;

namespace Coletor.LocalData
{
    /// <summary>
    /// The local store of the open checks, so that a restart resumes them, and of the slot
    /// settings. It is the file PacoteLocal.xml in the program's folder, made on the first save.
    /// Every method answers a MessageResponse and puts a failure into its Exceptions.
    /// </summary>
    public class PacoteLocal
    {
        private static readonly string Arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PacoteLocal.xml");

        /// <summary>
        /// Stores the check under a new Id above 0 and answers it.
        /// </summary>
        public MessageResponse<PacoteLocalModel> CriarPacote(PacoteLocalModel pacote)
        {
            return Executar(true, dados =>
            {
                pacote.Id = dados.Pacotes.Count > 0 ? dados.Pacotes.Max(c => c.Id) + 1 : 1;
                dados.Pacotes.Add(pacote);
                return pacote;
            });
        }

        /// <summary>
        /// The open check with the given Codigo or the given NFSaida; null when there is none.
        /// </summary>
        public MessageResponse<PacoteLocalModel> GetPacote(PacoteLocalModel pacote)
        {
            return Executar(false, dados => dados.Pacotes.FirstOrDefault(c =>
                (!string.IsNullOrEmpty(pacote.Codigo) && c.Codigo == pacote.Codigo) ||
                (!string.IsNullOrEmpty(pacote.NFSaida) && c.NFSaida == pacote.NFSaida)));
        }

        /// <summary>
        /// Adds the line to check PacoteId. A line already there (same Pedido, Produto, Cor, Tamanho
        /// and CodigoBarra) only takes the new QtdeValidado and Endereco, since a scan passes only
        /// some of the fields.
        /// </summary>
        public MessageResponse<bool> SalvarItem(PacoteItemLocalModel item)
        {
            return Executar(true, dados =>
            {
                var linha = dados.Itens.FirstOrDefault(c => c.PacoteId == item.PacoteId && c.Pedido == item.Pedido
                    && c.Produto == item.Produto && c.Cor == item.Cor && c.Tamanho == item.Tamanho && c.CodigoBarra == item.CodigoBarra);
                if (linha == null)
                {
                    dados.Itens.Add(item);
                }
                else
                {
                    linha.QtdeValidado = item.QtdeValidado;
                    linha.Endereco = item.Endereco;
                }
                return true;
            });
        }

        /// <summary>
        /// The lines of check PacoteId, in the order they were first saved.
        /// </summary>
        public MessageResponse<List<PacoteItemLocalModel>> GetPacoteAbertoItens(PacoteItemLocalModel item)
        {
            return Executar(false, dados => dados.Itens.Where(c => c.PacoteId == item.PacoteId).ToList());
        }

        /// <summary>
        /// Removes check Id and its lines.
        /// </summary>
        public MessageResponse<bool> ApagarPacoteAberto(PacoteLocalModel pacote)
        {
            return Executar(true, dados =>
            {
                dados.Pacotes.RemoveAll(c => c.Id == pacote.Id);
                dados.Itens.RemoveAll(c => c.PacoteId == pacote.Id);
                return true;
            });
        }

        /// <summary>
        /// The saved slot settings; with none saved, or when they can't be read, QtdeEnd 0 (slots
        /// off) and TipoId 1 (Referência).
        /// </summary>
        public MessageResponse<EnderecoConfigModel> GetEnderecoConfig()
        {
            var resp = Executar(false, dados => dados.EnderecoConfig);
            if (resp.Result == null)
            {
                resp.Result = new EnderecoConfigModel() { QtdeEnd = 0, TipoId = 1 };
            }
            return resp;
        }

        public MessageResponse<bool> SalvarEnderecoConfig(EnderecoConfigModel config)
        {
            return Executar(true, dados =>
            {
                dados.EnderecoConfig = config;
                return true;
            });
        }

        /// <summary>
        /// Reads the store, runs the operation on it and, when asked, writes it back. A failure goes
        /// into the answer's Exceptions.
        /// </summary>
        private static MessageResponse<T> Executar<T>(bool salvar, Func<PacoteLocalDados, T> operacao)
        {
            var resp = new MessageResponse<T>();
            try
            {
                var serializer = new XmlSerializer(typeof(PacoteLocalDados));
                var dados = new PacoteLocalDados();
                if (File.Exists(Arquivo))
                {
                    using (var stream = File.OpenRead(Arquivo))
                    {
                        dados = (PacoteLocalDados)serializer.Deserialize(stream);
                    }
                }
                resp.Result = operacao(dados);
                if (salvar)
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
