using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MediaCoreWapper;

namespace CalteLio.Manager
{
    /// <summary>
    /// Playing and reading one video through the engine: PlayerWapper plays it, MediaInfoWapper
    /// gives its frames and bit rate.
    /// </summary>
    public class PlayerManager
    {
        //悬停预览图宽度
        private const uint PreviewWidth = 160;
        private PlayerWapper player;
        private MediaInfoWapper info;

        public PlayerManager()
        {
            player = new PlayerWapper();
            player.Create(MediaCoreEnum.CFLAG_DEFAULT);
            info = new MediaInfoWapper();
            info.Create(MediaCoreEnum.CFLAG_DEFAULT);
        }

        public bool Open(string file)
        {
            player.Close();
            return player.Open(file) && info.Open(file);
        }

        public bool Play()
        {
            return player.Play();
        }

        /// <summary>Plays into the window whose handle is given.</summary>
        public bool Play(IntPtr view)
        {
            player.SetVideoView(view);
            return player.Play();
        }

        public bool Pause()
        {
            return player.Pause();
        }

        public bool IsPlaying()
        {
            return player.IsRunning();
        }

        public bool IsCompleted()
        {
            return player.IsCompleted();
        }

        public bool Seek(TimeSpan time, bool fast)
        {
            ulong ms = (ulong)Math.Max(0, time.TotalMilliseconds);
            return fast ? player.FastSeek(ms) : player.Seek(ms);
        }

        public TimeSpan GetDuration()
        {
            return TimeSpan.FromMilliseconds(player.GetDuration());
        }

        public TimeSpan GetPlayingTime()
        {
            return TimeSpan.FromMilliseconds(player.GetPlayTime());
        }

        public void UpdateVideoFrame()
        {
            player.UpdateVideoFrame();
            player.ShowVideoFrame();
        }

        public System.Windows.Size GetVideoSize()
        {
            return new System.Windows.Size(player.GetVideoWidth(), player.GetVideoHeight());
        }

        public uint GetVideoBitRate()
        {
            return info.GetVideoBitRate();
        }

        /// <summary>A small frame at the time, for the progress bar's hover preview; null when there is none.</summary>
        public ImageSource GetVideoImage(TimeSpan time)
        {
            uint width = player.GetVideoWidth(), height = player.GetVideoHeight();
            if (width == 0 || height == 0)
                return null;
            height = Math.Max(1, PreviewWidth * height / width);
            IntPtr image = info.GetVideoImage((ulong)time.TotalMilliseconds, 1, PreviewWidth, height);
            if (image == IntPtr.Zero)
                return null;
            int stride = (int)PreviewWidth * 4;
            BitmapSource source = BitmapSource.Create((int)PreviewWidth, (int)height, 96, 96, PixelFormats.Bgra32, null, image, stride * (int)height, stride);
            source.Freeze();
            info.FreeVideoImage(image);
            return source;
        }

        /// <summary>The frame at the time in the video's own size, for a snapshot; null when there is none.</summary>
        public Image GetVideoImageFile(TimeSpan time)
        {
            uint width = player.GetVideoWidth(), height = player.GetVideoHeight();
            IntPtr image = info.GetVideoImage((ulong)time.TotalMilliseconds, 0, width, height);
            if (image == IntPtr.Zero)
                return null;
            using (var frame = new Bitmap((int)width, (int)height, (int)width * 4, System.Drawing.Imaging.PixelFormat.Format32bppArgb, image))
            {
                // The copy owns its pixels, so the engine's buffer can be freed.
                Bitmap copy = new Bitmap(frame);
                info.FreeVideoImage(image);
                return copy;
            }
        }
    }
}
