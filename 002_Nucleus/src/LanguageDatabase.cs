using System.Collections.Generic;

namespace Nucleus
{
    /// <summary>
    /// Esta clase contiene la informacion de un lenguaje, util para la carga de palabras/frases desde un archivo.
    /// </summary>
    public class LanguageDatabase
    {
        /// <summary>
        /// El contenedor de palabras
        /// </summary>
        public Dictionary<string, LanguageData> Data { get; set; }

        /// <summary>
        /// El nombre del lenguaje actual
        /// </summary>
        public string Name { get; set; }

        public LanguageDatabase()
        {
            Data = new Dictionary<string, LanguageData>();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// A missing ID returns "#NO_LANG" instead of throwing, so untranslated keys show up in the
        /// text. A null ID still throws from the dictionary.
        /// </summary>
        public string GetString(string ID)
        {
            if (Data.ContainsKey(ID))
            {
                return Data[ID].Value;
            }
            else
            {
                return "#NO_LANG";
            }
        }

        /// <summary>
        /// Unlike GetString, a missing ID throws KeyNotFoundException.
        /// </summary>
        public LanguageData GetData(string ID)
        {
            return Data[ID];
        }
    }

    /// <summary>
    /// Contiene la informacion de la palabra y un comentario acerca del mismo
    /// </summary>
    public class LanguageData
    {
        [NSerialize]
        public string Value;

        [NSerialize]
        public string Commentary;
    }
}
