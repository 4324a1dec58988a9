/*
 * Tests settings and services that need no video engine: Config persistence, UpdateManager's check
 * against an update.xml written beside the test binaries, RegisterManager refusing a code, and the
 * built language files and resources. Config and UpdateManager are per-domain singletons, so a
 * reload is tested in a new AppDomain and results come back through SetData. Source points from
 * the test output folder back to the CalteLio project for the scans of source files and App.xaml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CalteLio.Manager;
using WebLogWrapper;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Four levels up from the output folder, then into the CalteLio project.
        /// </summary>
        static readonly string Source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "CalteLio");

        [Fact]
        public void ConfigIsSavedAndReadBackCountingOneStart()
        {
            // Media's static constructor points XDG_CONFIG_HOME at the test folder, so Save writes
            // there; the variable is process-wide, so the new domain reads the same file.
            Media.Video();
            Config cfg = Config.GetInstance();
            cfg.Mode = 2;
            cfg.Mode2_Seconds = 17;
            cfg.Gif_VideoWidth = 480;
            cfg.OutputPath = Media.Folder;
            cfg.Save();

            // A new domain loads the settings as a new start of the program does.
            AppDomain domain = AppDomain.CreateDomain("restart", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(LoadConfig);
                // 480u because Gif_VideoWidth is unsigned; Open_Count is one higher since loading
                // in the new domain counts as one more start.
                Assert.Equal(new object[] { 2, 17, 480u, Media.Folder, cfg.Open_Count + 1 }, (object[])domain.GetData("config"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs inside the new domain, where GetInstance loads the saved settings afresh.
        /// </summary>
        static void LoadConfig()
        {
            Config c = Config.GetInstance();
            AppDomain.CurrentDomain.SetData("config", new object[] { c.Mode, c.Mode2_Seconds, c.Gif_VideoWidth, c.OutputPath, c.Open_Count });
        }

        /// <summary>
        /// Collects every NewVersionEvent raised by a synchronous check; the finally removes the
        /// handler even when the check throws, and Assert.Single requires exactly one raise and
        /// returns its version.
        /// </summary>
        static CalteLio.Manager.Version CheckUpdate(bool isAutoCheck)
        {
            var raised = new List<CalteLio.Manager.Version>();
            EventHandler<CalteLio.Manager.Version> handler = (sender, version) => raised.Add(version);
            UpdateManager.GetInstance().NewVersionEvent += handler;
            try
            {
                UpdateManager.GetInstance().CheckNewVersion(isAutoCheck);
            }
            finally
            {
                UpdateManager.GetInstance().NewVersionEvent -= handler;
            }
            return Assert.Single(raised);
        }

        /// <summary>
        /// The update checks in this class read this file as the offer; it holds the version number
        /// and the download address.
        /// </summary>
        static void Offer(string number)
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update.xml"),
                "<update><version>" + number + "</version><download>https://www.example.com/caltelio/download</download></update>");
        }

        [Fact]
        public void UpdateCheckRaisesANewerVersionElseNull()
        {
            // 9.1.0 is above the program's own version, so it is raised as newer with its number
            // and address.
            Offer("9.1.0");
            CalteLio.Manager.Version newer = CheckUpdate(true);
            Assert.Equal(new System.Version(9, 1, 0), newer.Number);
            Assert.Equal("https://www.example.com/caltelio/download", newer.DownloadUrl);

            // Offering the program's own version gives null: an equal version is not newer.
            Offer(typeof(UpdateManager).Assembly.GetName().Version.ToString());
            Assert.Null(CheckUpdate(true));
        }

        [Fact]
        public void UpdateCheckThatFailsIsNoNewVersionOnlyWhenAutomatic()
        {
            // With no update.xml the check fails: the automatic check raises null, while the
            // manual one throws.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update.xml"));
            Assert.Null(CheckUpdate(true));
            Assert.ThrowsAny<Exception>(() => UpdateManager.GetInstance().CheckNewVersion(false));
        }

        [Fact]
        public void LicenceServiceRefusesARegistrationCode()
        {
            Media.Video();
            var states = new List<RegistrationState>();
            EventHandler<RegistrationStateChangeEventArgs> handler = (sender, e) => states.Add(e.State);
            RegisterManager.GetInstance().RegistrationStateChangeEvent += handler;
            try
            {
                // Register returns false for the refused code, and VerifyCode then reports
                // unregistered.
                Assert.False(RegisterManager.GetInstance().Register("CL-2026-ABCD-EFGH"));
                Assert.Equal(RegistrationState.REGISTRATION_STATE_UNREGISTERED, RegisterManager.GetInstance().VerifyCode());
            }
            finally
            {
                RegisterManager.GetInstance().RegistrationStateChangeEvent -= handler;
            }
            // Exactly two state changes are expected, both unregistered.
            Assert.Equal(new[] { RegistrationState.REGISTRATION_STATE_UNREGISTERED, RegistrationState.REGISTRATION_STATE_UNREGISTERED }, states.ToArray());
            Assert.False(UserManager.GetInstance().IsCurrentUserEffective());
            // The refused code is not stored in Config.
            Assert.Equal("", Config.GetInstance().RegistrationCode);
        }

        [Fact]
        public void EveryLanguageFileHoldsEveryKeyTheProgramUses()
        {
            // Collects every key used as GetString("string_…") in code or DynamicResource string_…
            // in XAML across all files under Source.
            var used = new HashSet<string>(Directory.GetFiles(Source, "*.*", SearchOption.AllDirectories)
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), "(?:GetString\\(\"|DynamicResource )(string_\\w+)").Cast<Match>())
                .Select(match => match.Groups[1].Value));
            // A known key must be found, so a wrong Source path cannot pass with an empty set.
            Assert.Contains("string_mainwindow_openfile2", used);
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            string[] files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language"), "*.xaml");
            Assert.Equal(6, files.Length);
            foreach (string file in files)
            {
                // Each file's keys are the x:Key attributes of the root's children.
                var keys = XDocument.Load(file).Root.Elements().Select(e => (string)e.Attribute(x + "Key"));
                Assert.Empty(used.Except(keys));
            }
        }

        [Fact]
        public void StartupWindowStandsAtTheRootOfTheBuiltResources()
        {
            var names = new List<string>();
            // CalteLio.g.resources holds the compiled WPF pages; each entry key is a lowercase
            // .baml path.
            using (var reader = new ResourceReader(typeof(Config).Assembly.GetManifestResourceStream("CalteLio.g.resources")))
            {
                foreach (System.Collections.DictionaryEntry entry in reader)
                    names.Add((string)entry.Key);
            }
            string startup = XDocument.Load(Path.Combine(Source, "App.xaml")).Root.Attribute("StartupUri").Value;
            // StartupUri's .xaml path becomes .baml and is lowercased to match the entry names.
            Assert.Contains(Path.ChangeExtension(startup, ".baml").ToLowerInvariant(), names);
            // No page may be built under src/, which would move it away from the root where
            // StartupUri expects it.
            Assert.DoesNotContain(names, name => name.StartsWith("src/"));
        }
    }
}
