/*
 * Tests CalteLio.Manager's cutters for mp4 and gif and its PlayerManager against clips that Media
 * makes with ffmpeg. A cut test configures an ICutter, calls StartConvert, follows it with
 * RunToEnd, calls Stop, and then checks the written file with ffprobe readings. The gif stop test
 * instead stops a long run midway and checks that progress was left short of 100.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalteLio.Manager;
using Xunit;

namespace Tests
{
    public class CalteLioTests
    {
        /// <summary>
        /// Samples progress on each poll until IsComplete is true and returns every sample in
        /// order, so callers can check that it only rose and where it ended.
        /// </summary>
        static List<int> RunToEnd(ICutter cutter)
        {
            var progress = new List<int>();
            Media.WaitFor(() =>
            {
                progress.Add(cutter.GetProgress());
                return cutter.IsComplete();
            });
            // The last poll reads progress before IsComplete turns true, so one more sample is
            // taken to hold the final value.
            progress.Add(cutter.GetProgress());
            return progress;
        }

        [Fact]
        public void CutterCutsASpanToMp4WithoutSound()
        {
            string file = Media.Video();
            string output = Media.Output("span.mp4");
            ICutter cutter = ICutterFactory.GetCutter("mp4");
            cutter.SetVideoSize(160, 120);
            cutter.SetVideoRate(300);
            cutter.SetAudioEnable(false);
            // Start at 1 s with a length of 2 s, so the output is expected to last about 2 s.
            cutter.SetSplitTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2));
            Assert.True(cutter.StartConvert(file, output));
            List<int> progress = RunToEnd(cutter);
            cutter.Stop();

            // OrderBy is a stable sort, so this holds only when progress never went down between
            // samples.
            Assert.Equal(progress, progress.OrderBy(p => p));
            Assert.Equal(100, progress[progress.Count - 1]);
            Assert.InRange(Media.Duration(output), 1.9, 2.1);
            Assert.Equal("160x120", Media.Size(output));
            Assert.False(Media.HasAudio(output));
        }

        [Fact]
        public void CutterKeepsSoundUnlessDisabled()
        {
            string output = Media.Output("sound.mp4");
            ICutter cutter = ICutterFactory.GetCutter("mp4");
            cutter.SetSplitTime(TimeSpan.Zero, TimeSpan.FromSeconds(1));
            Assert.True(cutter.StartConvert(Media.Video(), output));
            RunToEnd(cutter);
            cutter.Stop();
            Assert.True(Media.HasAudio(output));
        }

        [Fact]
        public void CutterRefusesAMissingVideo()
        {
            // Called only for Media's static constructor, which creates Folder and sets the
            // current directory where the library is loaded from.
            Media.Video();
            ICutter cutter = ICutterFactory.GetCutter("mp4");
            // A missing input makes StartConvert return false rather than throw.
            Assert.False(cutter.StartConvert(Path.Combine(Media.Folder, "missing.mp4"), Media.Output("never.mp4")));
        }

        [Fact]
        public void CutterMakesAGifOfTheSpan()
        {
            string file = Media.Video();
            string gif = Media.Output("span.gif");
            ICutter cutter = ICutterFactory.GetCutter("gif");
            cutter.SetVideoSize(160, 120);
            cutter.SetFps(10);
            cutter.SetSplitTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2));
            Assert.True(cutter.StartConvert(file, gif));
            List<int> progress = RunToEnd(cutter);
            cutter.Stop();

            Assert.Equal(100, progress[progress.Count - 1]);
            Assert.Equal("160x120", Media.Size(gif));
            Assert.InRange(Media.Duration(gif), 1.8, 2.2);
        }

        [Fact]
        public void GifCutterStopEndsTheConversion()
        {
            // A 120 s clip at 640x480 and 25 fps keeps the conversion running long enough to stop
            // it midway.
            string file = Media.Video(120);
            ICutter cutter = ICutterFactory.GetCutter("gif");
            cutter.SetVideoSize(640, 480);
            cutter.SetFps(25);
            cutter.SetSplitTime(TimeSpan.Zero, TimeSpan.FromSeconds(120));
            string gif = Media.Output("stopped.gif");
            Assert.True(cutter.StartConvert(file, gif));
            // Waits until the gif file exists and progress is strictly between 0 and 100, so the
            // run is known to be in flight.
            Media.WaitForGifProgress(gif, cutter.GetProgress);
            cutter.Stop();
            Media.WaitFor(cutter.IsComplete, 10);
            // Progress left between 1 and 99 shows the run ended before reaching its end.
            Assert.InRange(cutter.GetProgress(), 1, 99);
        }

        [Fact]
        public void PlayerManagerOpensAVideoAndTakesASnapshot()
        {
            string file = Media.Video();
            var player = new PlayerManager();
            Assert.True(player.Open(file));
            // Media.Video makes a 4 s, 320x240 clip, hence these ranges.
            Assert.InRange(player.GetDuration().TotalSeconds, 3.9, 4.1);
            Assert.Equal(new System.Windows.Size(320, 240), player.GetVideoSize());
            Assert.InRange(player.GetVideoBitRate(), 1000u, 10000000u);
            // The snapshot is disposable; using releases it even when an assert fails.
            using (var image = player.GetVideoImageFile(TimeSpan.FromSeconds(1)))
            {
                Assert.NotNull(image);
                Assert.Equal(new System.Drawing.Size(320, 240), image.Size);
            }
        }
    }
}
