using System;
using System.IO;
using System.Net;
using System.Xml.Linq;

namespace CalteLio.Manager
{
    /// <summary>The newest version that the update address offers.</summary>
    public class Version
    {
        public System.Version Number { get; set; }
        public string DownloadUrl { get; set; }
    }

    /// <summary>
    /// Reads the newest version's number and download address from the update address, an XML
    /// file such as &lt;update&gt;&lt;version&gt;1.2.0&lt;/version&gt;&lt;download&gt;URL&lt;/download&gt;&lt;/update&gt;.
    /// </summary>
    public class UpdateManager
    {
        private static UpdateManager instance = null;

        /// <summary>A newer version, or null when there is none.</summary>
        public event EventHandler<Version> NewVersionEvent;

        public static UpdateManager GetInstance()
        {
            if (instance == null)
                instance = new UpdateManager();
            return instance;
        }

        /// <summary>
        /// Raises NewVersionEvent with the newer version, or with null. An automatic check takes a
        /// failure for no new version; otherwise the failure is thrown.
        /// </summary>
        public void CheckNewVersion(bool isAutoCheck)
        {
            Version newer = null;
            try
            {
                // The address is a URL, or a file beside the program.
                string setting = TSCommon.RC.Instance().GetAddress("UpdateAddress");
                Uri address;
                if (!Uri.TryCreate(setting, UriKind.Absolute, out address))
                    address = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setting));
                XElement update;
                using (WebClient client = new WebClient())
                    update = XElement.Parse(client.DownloadString(address));
                var offered = new Version
                {
                    Number = System.Version.Parse((string)update.Element("version")),
                    DownloadUrl = (string)update.Element("download")
                };
                if (offered.Number > typeof(UpdateManager).Assembly.GetName().Version)
                    newer = offered;
            }
            catch (Exception)
            {
                if (!isAutoCheck)
                    throw;
            }
            NewVersionEvent?.Invoke(this, newer);
        }
    }
}
