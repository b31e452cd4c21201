using System.IO;
using System.Xml.Serialization;
using Coruja.Enum;

namespace Coruja.Model
{
    /// <summary>
    /// Check settings, kept in the ConferenciaConfig.xml file beside the program.
    /// </summary>
    public class ConferenciaConfigModel
    {
        public TipoEmbalagemEnum TipoEmbalagem { get; set; }

        /// <summary>
        /// Reads the settings from the given file.
        /// </summary>
        public ConferenciaConfigModel AbrirXml(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return (ConferenciaConfigModel)new XmlSerializer(typeof(ConferenciaConfigModel)).Deserialize(stream);
            }
        }
    }
}
