using System;
using System.Globalization;
using System.IO;
using System.Threading;
using MediaCoreWapper;
using MediaCoreWapper.Wappers;

namespace CalteLio.Manager
{
    /// <summary>
    /// Cuts one span of a video to a file. Set the output first, then StartConvert, then poll
    /// IsComplete and GetProgress; Stop ends it.
    /// </summary>
    public interface ICutter
    {
        void SetVideoSize(uint width, uint height);
        void SetFps(uint fps);
        //kbps
        void SetVideoRate(uint rate);
        //kbps
        void SetAudioRate(uint rate);
        void SetAudioEnable(bool enable);
        /// <summary>
        /// Takes a start and a duration, not a start and an end.
        /// </summary>
        void SetSplitTime(TimeSpan begin, TimeSpan length);
        bool StartConvert(string input, string output);
        bool IsComplete();
        //0-100
        int GetProgress();
        void Stop();
    }

    public static class ICutterFactory
    {
        /// <summary>"gif" is made by GifWapper; every other extension by the converter.</summary>
        public static ICutter GetCutter(string extension)
        {
            // Matches exactly, so the extension must be lower case and have no dot.
            if (extension == "gif")
                return new GifCutter();
            return new ConverterCutter();
        }
    }

    /// <summary>Cuts through ConverterWapper with the output settings in a ConfigWapper.</summary>
    class ConverterCutter : ICutter
    {
        private ConfigWapper config = new ConfigWapper();
        private ConverterWapper converter = new ConverterWapper();
        private bool audio = true;
        private TimeSpan begin, length;

        public ConverterCutter()
        {
            // The config is released in Stop, so one cutter serves one conversion.
            config.Create();
        }

        public void SetVideoSize(uint width, uint height) { config.SetVideoSize(width, height); }
        public void SetFps(uint fps) { config.SetVideoFrameRate(fps); }
        /// <summary>
        /// The interface takes kbps and the config takes bits per second, so 300 becomes 300000.
        /// </summary>
        public void SetVideoRate(uint rate) { config.SetVideoBitRate(rate * 1000); }
        public void SetAudioRate(uint rate) { config.SetAudioBitRate(rate * 1000); }
        /// <summary>
        /// Read only in StartConvert, so this must be set before it.
        /// </summary>
        public void SetAudioEnable(bool enable) { audio = enable; }

        public void SetSplitTime(TimeSpan begin, TimeSpan length)
        {
            this.begin = begin;
            this.length = length;
        }

        public bool StartConvert(string input, string output)
        {
            // Clears only the audio bit and keeps the other default flags.
            uint flag = audio ? MediaCoreEnum.CFLAG_DEFAULT : MediaCoreEnum.CFLAG_DEFAULT & ~MediaCoreEnum.CFLAG_AUDIO;
            converter.Create(flag);
            // The format is the output extension without its dot, so "out.mp4" gives "mp4". Each
            // step runs only if the one before succeeded.
            return converter.Open(input, output, Path.GetExtension(output).TrimStart('.'), config.GetConfig())
                && converter.SetSplitTime((ulong)begin.TotalMilliseconds, (ulong)length.TotalMilliseconds)
                && converter.Start();
        }

        public bool IsComplete()
        {
            return converter.IsCompleted();
        }

        public int GetProgress()
        {
            if (converter.IsCompleted())
                return 100;
            // With no span set, this avoids dividing by zero.
            if (length.TotalMilliseconds <= 0)
                return 0;
            // Both values are milliseconds, so 1000 ms converted of a 2000 ms span gives 50. The
            // result is capped at 100.
            return (int)Math.Min(100, converter.GetConvertTime() * 100 / length.TotalMilliseconds);
        }

        public void Stop()
        {
            converter.Close();
            converter.Release();
            config.Release();
        }
    }

    /// <summary>Makes a GIF through GifWapper, whose conversion runs on a worker thread.</summary>
    class GifCutter : ICutter
    {
        private GifWapper gif = new GifWapper();
        /// <summary>
        /// width and height stay 0 until SetVideoSize is called.
        /// </summary>
        private uint width, height, fps = 10;
        private TimeSpan begin, length;
        private Thread worker;

        public void SetVideoSize(uint width, uint height)
        {
            this.width = width;
            this.height = height;
        }

        public void SetFps(uint fps) { this.fps = fps; }
        /// <summary>
        /// A GIF has no bit rate or sound, so these three setters do nothing.
        /// </summary>
        public void SetVideoRate(uint rate) { }
        public void SetAudioRate(uint rate) { }
        public void SetAudioEnable(bool enable) { }

        public void SetSplitTime(TimeSpan begin, TimeSpan length)
        {
            this.begin = begin;
            this.length = length;
        }

        public bool StartConvert(string input, string output)
        {
            // The invariant culture keeps a dot as the separator, so 1.5 s gives "1.500".
            string start = begin.TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture);
            string span = length.TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture);
            string size = width + "x" + height;
            // GifWapper.StartConvert returns only when the conversion ends, so it runs on this
            // thread and callers poll.
            worker = new Thread(() => gif.StartConvert(input, output, start, span, size, fps.ToString()));
            worker.IsBackground = true;
            worker.Start();
            // Always true, because a failure of the conversion is not reported here.
            return true;
        }

        public bool IsComplete()
        {
            // True once the thread has ended, whether the GIF finished or was stopped.
            return !worker.IsAlive;
        }

        public int GetProgress()
        {
            return gif.GetProgress();
        }

        public void Stop()
        {
            // Stop is asked only while the conversion still runs.
            if (worker.IsAlive)
                gif.Stop();
        }
    }
}
