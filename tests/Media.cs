using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Short test videos made with ffmpeg, and ffprobe readings of what the jobs write. The
    /// current directory is the test output folder, where MediaCore.dll's stand-in lies.
    /// </summary>
    static class Media
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "caltelio-tests-" + Process.GetCurrentProcess().Id);

        static Media()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Folder);
            // The tests run in a domain of the runner's, which is unloaded at the end.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Directory.Delete(Folder, true);
            // CalteLio keeps its settings and logs under the user's application data: here, a test folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
        }

        /// <summary>A 320x240, 25 fps H.264 video with a 440 Hz AAC tone.</summary>
        public static string Video(int seconds = 4)
        {
            string path = Path.Combine(Folder, "clip" + seconds + ".mp4");
            if (!File.Exists(path))
                Run("ffmpeg", string.Format("-v error -y -f lavfi -i testsrc=duration={0}:size=320x240:rate=25 -f lavfi -i sine=frequency=440:duration={0} -c:v libx264 -pix_fmt yuv420p -c:a aac \"{1}\"", seconds, path));
            return path;
        }

        public static string Output(string name)
        {
            string path = Path.Combine(Folder, name);
            File.Delete(path);
            return path;
        }

        public static double Duration(string file)
        {
            return double.Parse(Probe("format=duration", "", file), CultureInfo.InvariantCulture);
        }

        public static string Size(string file)
        {
            return Probe("stream=width,height", "-select_streams v:0", file).Replace(',', 'x');
        }

        public static string FrameRate(string file)
        {
            return Probe("stream=r_frame_rate", "-select_streams v:0", file);
        }

        public static bool HasAudio(string file)
        {
            return Probe("stream=codec_type", "-select_streams a", file).Length > 0;
        }

        static string Probe(string entries, string select, string file)
        {
            return Run("ffprobe", "-v error " + select + " -show_entries " + entries + " -of csv=p=0 \"" + file + "\"").Trim();
        }

        public static string Run(string program, string arguments)
        {
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, program + " " + arguments);
                return output;
            }
        }

        /// <summary>
        /// Waits until a GIF conversion that writes the file has reported progress. The progress is
        /// the GIF library's own, so it is read only once this file shows that the new run began.
        /// </summary>
        public static void WaitForGifProgress(string gif, Func<int> progress)
        {
            WaitFor(() => File.Exists(gif) && progress() > 0 && progress() < 100);
        }

        public static void WaitFor(Func<bool> done, int seconds = 60)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
