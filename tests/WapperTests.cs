/*
 * Tests the MediaCoreWapper wrappers directly on a 4 s, 320x240 clip with sound. Each wrapper
 * follows Create, Open, use, then Close or Free and Release; times are unsigned milliseconds, and
 * images come back as unmanaged B,G,R,A buffers that must be handed back to the same wrapper's
 * FreeVideoImage. GifWapper's StartConvert blocks until done, so its stop test runs it on a task
 * and stops it from the test thread. The last test enables logging and reads back the day's log
 * file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using MediaCoreWapper;
using MediaCoreWapper.Wappers;
using Xunit;

namespace Tests
{
    public class WapperTests
    {
        [Fact]
        public void PlayerOpensPlaysPausesSeeksCompletesAndCaptures()
        {
            string file = Media.Video();
            var player = new PlayerWapper();
            player.Create(0);
            Assert.True(player.Open(file));
            // The clip lasts 4 s, so duration is expected within 3900 to 4100 ms.
            Assert.InRange(player.GetDuration(), 3900UL, 4100UL);
            Assert.Equal(320u, player.GetVideoWidth());
            Assert.Equal(240u, player.GetVideoHeight());
            Assert.True(player.HasVideo());
            Assert.True(player.HasAudio());

            Assert.True(player.Play());
            Thread.Sleep(300);
            Assert.True(player.IsRunning());
            // After 300 ms of play the clock has to have moved, with a wide margin for start-up.
            Assert.InRange(player.GetPlayTime(), 200UL, 1500UL);
            Assert.True(player.Pause());
            ulong held = player.GetPlayTime();
            Thread.Sleep(200);
            // While paused the play time does not advance.
            Assert.Equal(held, player.GetPlayTime());

            // Seeking to 3800 ms leaves 200 ms to play, so completion is awaited for at most 5 s.
            Assert.True(player.Seek(3800));
            Assert.Equal(3800UL, player.GetPlayTime());
            Assert.True(player.Play());
            Media.WaitFor(player.IsCompleted, 5);
            Assert.False(player.IsRunning());
            // At completion the play time reaches exactly the duration.
            Assert.Equal(player.GetDuration(), player.GetPlayTime());

            // 160x120 at 4 bytes a pixel is 76800 bytes; index 76799 is the last pixel's alpha.
            IntPtr image = player.CaptureVideoImage(160, 120);
            Assert.NotEqual(IntPtr.Zero, image);
            // B,G,R,A bytes: the last pixel's alpha is opaque when the whole frame was written.
            Assert.Equal(255, Marshal.ReadByte(image, 160 * 120 * 4 - 1));
            Assert.True(player.FreeVideoImage(image));
            Assert.True(player.Close());
            player.Release();
        }

        [Fact]
        public void PlayerOpeningAMissingFileFails()
        {
            Media.Video();
            var player = new PlayerWapper();
            player.Create(0);
            Assert.False(player.Open(Path.Combine(Media.Folder, "missing.mp4")));
            // Nothing is open after the failed Open, so Play fails too.
            Assert.False(player.Play());
            player.Release();
        }

        [Fact]
        public void ConverterCutsASpanWithoutSound()
        {
            string file = Media.Video();
            string output = Media.Output("cut.mp4");
            var config = new ConfigWapper();
            config.Create();
            Assert.True(config.SetVideoSize(160, 120));
            Assert.True(config.SetVideoFrameRate(10));
            var converter = new ConverterWapper();
            // With CFLAG_VIDEO the output is expected to have no audio stream, as the checks below
            // require.
            converter.Create(MediaCoreEnum.CFLAG_VIDEO);
            Assert.True(converter.Open(file, output, "mp4", config.GetConfig()));
            // Start at 1000 ms for a length of 2000 ms, hence an output of 1.9 to 2.1 s.
            Assert.True(converter.SetSplitTime(1000, 2000));
            Assert.True(converter.Start());
            Media.WaitFor(converter.IsCompleted);
            Assert.InRange(converter.GetConvertTime(), 1500UL, 2100UL);
            Assert.True(converter.Close());
            converter.Release();
            config.Release();

            Assert.InRange(Media.Duration(output), 1.9, 2.1);
            Assert.Equal("160x120", Media.Size(output));
            // ffprobe gives the frame rate as a fraction, and SetVideoFrameRate(10) yields 10/1.
            Assert.Equal("10/1", Media.FrameRate(output));
            Assert.False(Media.HasAudio(output));
        }

        [Fact]
        public void MediaInfoReadsCodecsBitRateAndAFrame()
        {
            string file = Media.Video();
            var info = new MediaInfoWapper();
            info.Create(0);
            Assert.True(info.Open(file));
            Assert.Equal(MediaCoreEnum.VIDEO_ENCODE_H264, info.GetVideoFormat());
            Assert.Equal(MediaCoreEnum.AUDIO_ENCODE_AAC, info.GetAudioFormat());
            Assert.InRange(info.GetVideoBitRate(), 1000u, 10000000u);
            // The frame at 1000 ms at 64x48: 64 * 48 * 4 = 12288 bytes, so index 12287 is the last
            // pixel's alpha.
            IntPtr image = info.GetVideoImage(1000, 0, 64, 48);
            Assert.NotEqual(IntPtr.Zero, image);
            Assert.Equal(255, Marshal.ReadByte(image, 64 * 48 * 4 - 1));
            Assert.True(info.FreeVideoImage(image));
            info.Release();
        }

        [Fact]
        public void GifWapperMakesAGifOfTheAskedSizeAndSpan()
        {
            string file = Media.Video();
            string gif = Media.Output("clip.gif");
            var wapper = new GifWapper();
            // The length can also be given as a timestamp; StartConvert returns 0 only after the
            // GIF is written, so progress is then 100.
            Assert.Equal(0, wapper.StartConvert(file, gif, "1", "00:00:02.000", "160x120", "10"));
            Assert.Equal(100, wapper.GetProgress());
            Assert.Equal("160x120", Media.Size(gif));
            Assert.InRange(Media.Duration(gif), 1.8, 2.2);
        }

        [Fact]
        public async Task GifWapperStopEndsARunningConversion()
        {
            string file = Media.Video(120);
            string gif = Media.Output("long.gif");
            var wapper = new GifWapper();
            // StartConvert blocks until the conversion ends, so it runs on a task while this
            // thread stops it.
            var run = Task.Run(() => wapper.StartConvert(file, gif, "0", "120", "640x480", "25"));
            Media.WaitForGifProgress(gif, wapper.GetProgress);
            Assert.True(wapper.Stop());
            // The run has to finish within 10 s of Stop, ahead of the delay task.
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(10000)));
            // A stopped conversion returns non-zero, and progress is left between 1 and 99.
            Assert.NotEqual(0, await run);
            Assert.InRange(wapper.GetProgress(), 1, 99);
        }

        [Fact]
        public void WrapperWithLoggingWritesItsCallsToMediaCorelog()
        {
            Media.Video();
            // true turns on logging, so Create writes a line naming the call and its argument.
            var player = new PlayerWapper(true);
            player.Create(7);
            player.Release();
            // The log lies under the current directory in MediaCorelog, named log plus the current
            // date as yyyy-MM-dd.
            string log = Path.Combine(Environment.CurrentDirectory, "MediaCorelog", "log" + DateTime.Now.ToString("yyyy-MM-dd"));
            // FileShare.ReadWrite lets the file be read while the logger may still hold it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("[PlayerWapper] [Normal] Player_Create(7)", reader.ReadToEnd());
        }
    }
}
