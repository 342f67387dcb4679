/*
 * Keeps a registry of CultureInfo objects keyed by culture name, plus a static CurrentCulture
 * chosen from it and shared by every instance. The constructor registers pt-BR, en-US and es-ES
 * and selects pt-BR, so each new manager resets CurrentCulture to pt-BR.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Nucleus
{
    public class LocalizationManager : BaseControl, IEngineManager
    {
        public static string StandardCulture = "pt-BR";

        public static CultureInfo CurrentCulture { get; set; }
        private CultureInfo cultureInfo;
        private Dictionary<string,CultureInfo> cultures;

        public Dictionary<string, CultureInfo> Cultures
        {
            get { return cultures; }
            set { cultures = value; }
        }

        public LocalizationManager()
            : base()
        {
            cultureInfo = CultureInfo.CurrentCulture;
            cultures = new Dictionary<string, CultureInfo>();

            //add currently used culture infos
            AddCultureInfo(new CultureInfo("pt-BR"), true);
            AddCultureInfo(new CultureInfo("en-US"), false);
            AddCultureInfo(new CultureInfo("es-ES"), false);
        }

        /// <summary>
        /// A name already present is not added again, but useLang still makes the passed culture
        /// instance current.
        /// </summary>
        public void AddCultureInfo(CultureInfo culture, bool useLang)
        {
            if (!cultures.ContainsKey(culture.Name))
                cultures.Add(culture.Name, culture);
            if (useLang)
                CurrentCulture = culture;
        }

        /// <summary>
        /// Null or empty names leave CurrentCulture unchanged; a name that was never registered
        /// makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public void SetCurrentCulture(string cultureName)
        {
            if (!string.IsNullOrEmpty(cultureName))
                CurrentCulture = Cultures[cultureName];
        }


        public static LocalizationEnum GetCurrentLocalizedEnum()
        {
            return LocalizationEnum.ptBr;
        }

        public void Reset()
        {}
    }
}
