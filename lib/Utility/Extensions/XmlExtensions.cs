using System;
using System.IO;

namespace Utility.Extensions
{
    public static class XmlExtensions
    {
        /// <summary>
        /// The check settings file, ConferenciaConfig.xml, in the program's folder.
        /// </summary>
        public static string GetXmlConferenciaConfig()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConferenciaConfig.xml");
        }
    }
}
