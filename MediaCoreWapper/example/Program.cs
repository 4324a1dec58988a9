/*
 * Command-line sample that drives the MediaCore wrappers in turn: PlayerWapper reads duration and
 * size, ConverterWapper with a ConfigWapper cuts the first 2 seconds to mp4 while the code polls
 * IsCompleted, and GifWapper makes a GIF of the same span. Each wrapper is created, used, then
 * closed and released before the next begins. The exit code is 2 for wrong usage, 1 if opening or
 * either job fails, else 0.
 */
using System;
using System.IO;
using System.Threading;
using MediaCoreWapper;
using MediaCoreWapper.Wappers;

namespace Example
{
    /// <summary>
    /// Given a video and an output folder: prints the video's duration and size, cuts its first
    /// 2 seconds to mp4 and makes a GIF of them. Run it where MediaCore.dll lies.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Example.exe VIDEO OUTPUT_FOLDER");
                return 2;
            }
            string video = Path.GetFullPath(args[0]);
            string folder = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(folder);

            var player = new PlayerWapper();
            player.Create(0);
            if (!player.Open(video))
            {
                Console.WriteLine("cannot open " + video);
                return 1;
            }
            // Width and height are kept after the player is released, to size the GIF.
            uint width = player.GetVideoWidth(), height = player.GetVideoHeight();
            Console.WriteLine("duration: {0} ms, size: {1}x{2}", player.GetDuration(), width, height);
            player.Close();
            player.Release();

            string mp4 = Path.Combine(folder, Path.GetFileNameWithoutExtension(video) + "-2s.mp4");
            var config = new ConfigWapper();
            config.Create();
            var converter = new ConverterWapper();
            converter.Create(MediaCoreEnum.CFLAG_DEFAULT);
            // The && chain stops at the first failing step, so Start runs only after a successful
            // Open and SetSplitTime; with cut false the wait loop below is skipped.
            bool cut = converter.Open(video, mp4, "mp4", config.GetConfig()) && converter.SetSplitTime(0, 2000) && converter.Start();
            while (cut && !converter.IsCompleted())
                Thread.Sleep(100);
            Console.WriteLine("cut: {0}, {1} ms written: {2}", cut, converter.GetConvertTime(), mp4);
            converter.Close();
            converter.Release();
            config.Release();

            string gif = Path.Combine(folder, Path.GetFileNameWithoutExtension(video) + "-2s.gif");
            // The arguments are start, length, size as "WxH" and frame rate, all as strings; a
            // 320x240 video gives "320x240", and 0 means success.
            int result = new GifWapper().StartConvert(video, gif, "0", "2", width + "x" + height, "10");
            Console.WriteLine("gif: {0}: {1}", result == 0 ? "done" : "failed (" + result + ")", gif);
            // && binds tighter than ?:, so this is (cut && result == 0) ? 0 : 1.
            return cut && result == 0 ? 0 : 1;
        }
    }
}
