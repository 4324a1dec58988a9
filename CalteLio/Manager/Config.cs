/*
 * Keeps the user's settings as one shared instance, read from an XML file on first use or built
 * from the defaults when that file is missing or unreadable. GetInstance loads it once, counts one
 * program start and writes it back at once. Save rewrites the whole file, and ConvertCount counts
 * a cut and saves. XmlSerializer writes and reads the public fields.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CalteLio.Manager
{
    /// <summary>
    /// The user's settings, kept as XML in the user's application data folder. Loading them at
    /// start counts one program start.
    /// </summary>
    public class Config
    {
        private static Config instance = null;
        private static object _lock = new object();

        private static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CalteLio", "Config.xml"); }
        }

        //1 自由标记, 2 固定长度
        public int Mode = 1;
        public int Mode2_Minutes = 0;
        public int Mode2_Seconds = 30;
        //1 原始, 2 Whatsapp, 3 Facebook, 4 Youtube, 5 GIF
        public int FileSizeMode = 1;
        //1 保留声音
        public int SoundtrackMode = 1;
        //1 原始, 2 16:9, 3 4:3
        public int ScreenMode = 1;
        public int Gif_FrameRate = 10;
        public uint Gif_VideoWidth = 320;
        public uint Gif_VideoHeight = 240;
        /// <summary>
        /// This is only the default; a value stored in the file replaces it on load.
        /// </summary>
        public string OutputPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "CalteLio");
        public int Open_Count = 0;
        public int Convert_Count = 0;
        //语言的LCID, 0 跟随系统
        public int Language = 0;
        public string RegistrationCode = "";

        public static Config GetInstance()
        {
            // The outer check skips the lock once loaded, and the inner one stops two threads that
            // both saw null from loading twice and counting two starts.
            if (instance == null)
            {
                lock (_lock)
                {
                    if (instance == null)
                    {
                        instance = Load();
                        // The count continues from the file: a stored 4 becomes 5 and is saved
                        // straight away.
                        instance.Open_Count++;
                        instance.Save();
                    }
                }
            }
            return instance;
        }

        private static Config Load()
        {
            try
            {
                using (var stream = File.OpenRead(FilePath))
                    return (Config)new XmlSerializer(typeof(Config)).Deserialize(stream);
            }
            catch (Exception)
            {
                // No settings yet, or unreadable ones: start from the defaults.
                return new Config();
            }
        }

        public void Save()
        {
            // File.Create fails when the folder is missing, as on a first run.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
                new XmlSerializer(typeof(Config)).Serialize(stream, this);
        }

        /// <summary>Counts one finished cut.</summary>
        public void ConvertCount()
        {
            Convert_Count++;
            Save();
        }
    }
}
