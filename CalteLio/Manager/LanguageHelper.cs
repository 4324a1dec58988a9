using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace CalteLio.Manager
{
    public class LanguageItem
    {
        public CultureInfo LanguageCulture { get; set; }
    }

    /// <summary>
    /// Loads one language file (a XAML resource dictionary named by its culture, such as
    /// en-US.xaml) into the application's resources, so {DynamicResource ...} follows a change.
    /// The choice is kept in Config.
    /// </summary>
    public class LanguageHelper
    {
        private const int DefaultLanguage = 1033;
        /// <summary>
        /// Supported LCIDs. The folder must hold a file named by each culture.
        /// </summary>
        private static readonly int[] Languages = { 1033, 1031, 3082, 1036, 1041, 1049 };
        private static LanguageHelper instance = null;
        private string folder;
        private ResourceDictionary loaded;

        public LanguageItem CurrentLanguage { get; private set; }

        public static LanguageHelper GetInstance()
        {
            // One instance, made on the first call.
            if (instance == null)
                instance = new LanguageHelper();
            return instance;
        }

        public void LoadLanguageFile(string folder)
        {
            this.folder = folder;
            int lcid = Config.GetInstance().Language;
            // A saved choice outside the list falls back to the system UI language, and then to
            // 1033.
            if (!Languages.Contains(lcid))
            {
                lcid = CultureInfo.CurrentUICulture.LCID;
                // 3082 is the modern Spanish sort; 1034 the traditional one.
                if (lcid == 1034)
                    lcid = 3082;
            }
            ChangeLanguage(Languages.Contains(lcid) ? lcid : DefaultLanguage);
        }

        public void ChangeLanguage(int lcid)
        {
            CultureInfo culture = new CultureInfo(lcid);
            ResourceDictionary dictionary;
            // The file name comes from the culture name, so 1031 gives de-DE.xaml. A missing file
            // throws here, before anything changes.
            using (FileStream stream = File.OpenRead(Path.Combine(folder, culture.Name + ".xaml")))
                dictionary = (ResourceDictionary)XamlReader.Load(stream);

            var resources = Application.Current.Resources.MergedDictionaries;
            // Removing the previous dictionary stops its strings from answering keys the new file
            // lacks.
            if (loaded != null)
                resources.Remove(loaded);
            resources.Add(dictionary);
            loaded = dictionary;
            CurrentLanguage = new LanguageItem { LanguageCulture = culture };
            Thread.CurrentThread.CurrentUICulture = culture;

            Config cfg = Config.GetInstance();
            cfg.Language = lcid;
            // Saved on every change, including the one LoadLanguageFile makes at start.
            cfg.Save();
        }

        public string GetString(string key)
        {
            // A missing key, or a resource that is not a string, returns the key itself.
            return Application.Current.TryFindResource(key) as string ?? key;
        }
    }
}
