/*
 * Wraps one native player instance behind managed methods, each of which calls one export of the
 * module returned by LibraryLoader.GetModule. The constructor hands that module to a PlusFunction.
 * Every call then describes its export by name, argument types and pass modes, asks
 * PlusFunction.LoadFun for a callable stub, and runs that stub through PlusFunction.Invoke with a
 * boxed argument array. Only Create sets the native handle in Player, and every other method
 * passes Player as its first argument, so calls made before Create pass IntPtr.Zero. Native uint
 * results become bool by comparing with 1, while the getters return the raw value.
 */
using System;
using System.Text;
using System.Reflection.Emit;

namespace MediaCoreWapper
{
    /// <summary>
    /// Each instance owns its own PlusFunction, so compiled stubs are cached per wrapper and are
    /// not shared between two players.
    /// </summary>
    public class PlayerWapper
    {
        /// <summary>
        /// Holds the handle returned by Player_Create; it stays IntPtr.Zero until Create runs and
        /// is sent unchanged as the first argument of each other export.
        /// </summary>
        IntPtr Player;
        /// <summary>
        /// LoadFun caches stubs by export name alone, so after a method's first call the type and
        /// pass-mode arrays it builds are no longer consulted; only paras_object still matters.
        /// </summary>
        PlusFunction Functions;
        //日志标志
        bool logflag = false;

        /// <summary>
        /// Binds to the module first: PlusFunction.LoadDll throws when the module handle is
        /// IntPtr.Zero, so a missing library fails here rather than at the first call.
        /// </summary>
        public PlayerWapper(bool _logflag = false)
        {
            Functions = new PlusFunction();
            Functions.LoadDll(LibraryLoader.GetModule());
            // The flag only decides whether LogMessage forwards text; it has no effect on the
            // native calls.
            logflag = _logflag;
        }
        /// <summary>
        /// Formats a call as name(arg,arg) using each argument's ToString. Empty arguments give
        /// name().
        /// </summary>
        private void LogMessage(string functionName, Object[] paras)
        {
            // IntPtr prints in decimal and a byte array prints as its type name. For example,
            // Player 4660 with count 2 gives Player_FrameStep(4660,2), and Open shows its path as
            // System.Byte[].
            var str = functionName + "(";
            for (int i = 0; i < paras.Length; i++)
            {
                var p = paras[i];
                // A null element would throw NullReferenceException here. The string is built even
                // when logging is off; only the overload below checks logflag.
                str += p.ToString();
                // Adds a comma only between elements, never after the last one.
                if (i != paras.Length - 1)
                {
                    str += ",";
                }
            }
            str += ")";
            // Goes through the overload below without a level, so call traces are always logged at
            // Normal.
            LogMessage(str);
        }

        /// <summary>
        /// Forwards to the shared MessageLogger under the source name PlayerWapper. When logflag is
        /// false nothing is written, whatever the level.
        /// </summary>
        private void LogMessage(string msg, MessageLogger.MessageLevel level = MessageLogger.MessageLevel.Normal)
        {
            if (logflag)
            {
                MessageLogger.GetInstance().LogMessage("PlayerWapper", msg, level);
            }
        }

        /// <summary>
        /// 创建Player
        /// </summary>
        /// <param name="flag"></param>
        public void Create(uint flag)
        {
            string function_name = "Player_Create";
            Object[] paras_object = new Object[] {
                flag
            };
            // Each Type entry must match the boxed value at the same index of paras_object,
            // because MethodInfo.Invoke throws ArgumentException when a boxed argument does not
            // fit its parameter.
            Type[] paras_type = new Type[] {
                typeof(uint)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            // The export returns the handle itself, so the stub is declared with an IntPtr result,
            // and the boxed value from Invoke is unboxed straight into Player.
            Type retype = typeof(IntPtr);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // A second Create replaces Player with the new handle; the earlier handle is released
            // only if Release was called on it beforehand.
            this.Player = (IntPtr)Functions.Invoke(method_info, paras_object);
        }

        /// <summary>
        /// 释放Player
        /// </summary>
        public void Release()
        {
            string function_name = "Player_Release";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            // With a void result the stub returns nothing, so Invoke yields null and nothing is
            // read back.
            Type retype = typeof(void);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            Functions.Invoke(method_info, paras_object);
        }

        /// <summary>
        /// 打开媒体
        /// </summary>
        /// <param name="filename">打开媒体文件名</param>
        /// <returns>成功返回true,失败返回false</returns>
        public bool Open(string filename)
        {
            string function_name = "Player_Open";
            // The path is turned into a byte array by Common.PathToEncodingBytes with UTF-8, and
            // that array, not the string, is what the stub receives.
            var tmp_bytes = Common.PathToEncodingBytes(filename, System.Text.Encoding.UTF8);
            Object[] paras_object = new Object[] {
                this.Player,
                tmp_bytes
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(byte[])
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // Only a result of exactly 1 counts as success; 0 and any other value, such as 2, give
            // false. Every bool method in this class uses this same test.
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 关闭媒体
        /// </summary>
        /// <returns>成功返回true,失败返回false</returns>
        public bool Close()
        {
            string function_name = "Player_Close";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        /// <returns>成功返回true,失败返回false</returns>
        public bool Play()
        {
            string function_name = "Player_Play";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        /// <returns>成功返回true,失败返回false</returns>
        public bool Pause()
        {
            string function_name = "Player_Pause";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            // Unlike Play and Stop, this call is not written to the log.
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        /// <returns>成功返回true,失败返回false</returns>
        public bool Stop()
        {
            string function_name = "Player_Stop";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 媒体是否允许定位
        /// </summary>
        /// <returns>如果返回true表示媒体允许定位</returns>
        public bool CanSeek()
        {
            string function_name = "Player_CanSeek";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // The result is read with the same exactly-1 test, so the seek methods can be gated on
            // it.
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 将媒体定位到指定的毫秒点
        /// </summary>
        /// <param name="time">定位点，该定位到指定毫秒的关键帧，由于媒体的特性，无法实现精确定位</param>
        /// <returns>成功返回true,失败返回false</returns>
        public bool Seek(ulong time)
        {
            string function_name = "Player_Seek";
            // time is a ulong boxed next to the handle, which matches the typeof(ulong) entry
            // below. A millisecond value such as 90000 for 1:30 passes through unchanged.
            Object[] paras_object = new Object[] {
                this.Player,
                time
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(ulong)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 将媒体定位到指定的毫秒点
        /// </summary>
        /// <param name="time">定位点</param>
        /// <returns>成功返回true,失败返回false</returns>
        public bool FastSeek(ulong time)
        {
            // Arguments and result handling are identical to Seek; only the export name differs,
            // so any difference in how the position is reached lies on the native side.
            string function_name = "Player_FastSeek";
            Object[] paras_object = new Object[] {
                this.Player,
                time
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(ulong)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 视频逐帧显示
        /// </summary>
        /// <param name="count">逐帧步长,当播放器停止或暂停时随便调用，播放状态下不成功，仅支持视频</param>
        /// <returns></returns>
        public bool FrameStep(int count)
        {
            string function_name = "Player_FrameStep";
            // count is boxed as int and the stub declares int, so a negative count reaches the
            // native side as a negative number.
            Object[] paras_object = new Object[] {
                this.Player,
                count
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(int)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        //快放系数，只在播放过程中有效，播放之前设置播放速度则无效，暂时没提供慢放
        /// <summary>
        /// 加快速度，只在播放过程中有效，播放之前设置播放速度则无效
        /// </summary>
        /// <param name="speed">需要提高的速度，如：1.25、1.5、2.0等，输入的浮点数倍乘以100</param>
        /// <returns></returns>
        public bool ChangeSpeed(uint speed)
        {
            string function_name = "Player_ChangeSpeed";
            // speed holds the factor in whole hundredths: 1.5 is sent as 150 and 2.0 as 200, while
            // a factor like 1.255 cannot be expressed in the uint.
            Object[] paras_object = new Object[] {
                this.Player,
                speed
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(uint)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 得到媒体的播放时长
        /// </summary>
        /// <returns>正常情况返回时长，出现任何错误都返回0</returns>
        public ulong GetDuration()
        {
            string function_name = "Player_GetDuration";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(ulong);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // The unbox to ulong works only because the stub was declared with typeof(ulong). The
            // value is returned as is, so a caller cannot tell an error from a real 0.
            return (ulong)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 得到当前的播放时间
        /// </summary>
        /// <returns>正常情况返回播放的时间点，出现任何错误都返回0</returns>
        public ulong GetPlayTime()
        {
            string function_name = "Player_GetPlayTime";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(ulong);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // Same handling as GetDuration: the raw ulong is returned, with 0 shared by errors and
            // a real start position.
            return (ulong)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 判断媒体是否播放完成
        /// </summary>
        /// <returns>返回true表示已经播放完成</returns>
        public bool IsCompleted()
        {
            string function_name = "Player_IsCompleted";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }
        //是否正在播放
        public bool IsRunning()
        {
            // IsRunning, IsPaused and IsStopped call three separate exports. Each returns its own
            // flag, and nothing in this class keeps the three mutually exclusive.
            string function_name = "Player_IsRunning";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        public bool IsPaused()
        {
            string function_name = "Player_IsPaused";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            // The trailing comma still leaves a single entry, matching the one handle argument.
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        public bool IsStopped()
        {
            string function_name = "Player_IsStopped";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        #region 视频媒体相关
        /// <summary>
        /// 判断是否含有视频
        /// </summary>
        /// <returns>如果返回true表示有视频，反之则没有视频</returns>
        public bool HasVideo()
        {
            string function_name = "Player_HasVideo";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            // Unlike most queries in this class, HasVideo and HasAudio are logged when logging is
            // on.
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 判断是否含有音频
        /// </summary>
        /// <returns>如果返回true表示有音频，反之则没有音频</returns>
        public bool HasAudio()
        {
            string function_name = "Player_HasAudio";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 得到视频的宽度
        /// </summary>
        /// <returns>正常情况返回时宽度，出现任何错误都返回0</returns>
        public uint GetVideoWidth()
        {
            string function_name = "Player_GetVideoWidth";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // Returns the raw uint without the exactly-1 test, so 0 is the only error signal.
            return (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 获取视频的高度
        /// </summary>
        /// <returns>正常情况返回高度，出现任何错误都返回0</returns>
        public uint GetVideoHeight()
        {
            string function_name = "Player_GetVideoHeight";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 得到视频的宽高比分子，如16:9的宽高比,如果视频画面不完整，可以使用该函数间接获取原始宽高比
        /// </summary>
        /// <returns>视频宽高比的X，出现任何错误都返回0</returns>
        public uint GetVideoAspectRatioX()
        {
            string function_name = "Player_GetVideoAspectRatioX";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // X and Y come from two separate calls; for example, 16 and 9 make 16:9. A caller
            // dividing X by Y must guard against the 0 that Y returns on error.
            return (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 得到视频的宽高比分母，如16:9的宽高比,如果视频画面不完整，可以使用该函数间接获取原始宽高比
        /// </summary>
        /// <returns>视频宽高比的Y，出现任何错误都返回0</returns>
        public uint GetVideoAspectRatioY()
        {
            string function_name = "Player_GetVideoAspectRatioY";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 获取视频帧图片(RGBA图片)
        /// </summary>
        /// <param name="width">设置的视频输出宽度,如果为零，输出原始高度</param>
        /// <param name="height">设置的视频输出高度，如果为零，输出原始高度</param>
        /// <returns>获取到的数据，从函数返回的数据buffer在使用完以后必须调用FreeVideoImage()进行释放,否则会造成内存泄漏</returns>
        public IntPtr CaptureVideoImage(uint width, uint height)
        {
            // width and height are sent unchanged, including 0, so replacing 0 with the source
            // size happens on the native side.
            string function_name = "Player_CaptureVideoImage";
            Object[] paras_object = new Object[] {
                this.Player,
                width,
                height
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(uint),
                typeof(uint)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(IntPtr);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // The native buffer pointer is returned without checks. It can be IntPtr.Zero if the
            // native side yields that, and it has to be handed to FreeVideoImage when done.
            return (IntPtr)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 释放视频帧图像
        /// </summary>
        /// <param name="image">要释放的图像指针</param>
        /// <returns>成功返回true,失败返回false</returns>
        public bool FreeVideoImage(IntPtr image)
        {
            string function_name = "Player_FreeVideoImage";
            // The pointer from CaptureVideoImage is passed back unchanged, next to the current
            // Player handle.
            Object[] paras_object = new Object[] {
                this.Player,
                image
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }
        #endregion

        #region 音频播放相关
        /// <summary>
        /// 设置当前播放的音量
        /// </summary>
        /// <param name="vol">需要设置的音量值,0~100之间</param>
        /// <returns>成功返回true,失败返回false</returns>
        public bool SetAudioVolume(uint vol)
        {
            string function_name = "Player_SetAudioVolume";
            // vol is not range-checked here, so a value above 100 reaches the native side as is.
            Object[] paras_object = new Object[] {
                this.Player,
                vol
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(uint)

            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }
        #endregion

        #region 视频渲染相关

        /// <summary>
        /// 设置视频和窗口
        /// </summary>
        /// <param name="view">视频窗口，目前支持:MP_FLAG_VIDEO_RENDER_API_WINDOWS_HWND模式下传入的视频窗口（视频播放控件)句柄</param>
        /// <returns>成功返回ture，失败返回false</returns>
        public bool SetVideoView(IntPtr view)
        {
            string function_name = "Player_SetVideoView";
            // view is a window handle passed by value. This wrapper keeps no reference to the
            // window, so keeping the window alive is the caller's concern.
            Object[] paras_object = new Object[] {
                this.Player,
                view
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            LogMessage(function_name, paras_object);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 更新视频帧
        /// </summary>
        /// <returns>成功返回ture，失败返回false</returns>
        public bool UpdateVideoFrame()
        {
            // UpdateVideoFrame and ShowVideoFrame are separate exports, and this class does not
            // enforce any order between them, so any required sequence is up to the caller.
            string function_name = "Player_UpdateVideoFrame";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 展示视频帧（完成color填充和视频渲染展示）
        /// </summary>
        /// <returns>成功返回ture，失败返回false</returns>
        public bool ShowVideoFrame()
        {
            string function_name = "Player_ShowVideoFrame";
            Object[] paras_object = new Object[] {
                this.Player
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 设置视频帧pad和颜色
        /// </summary>
        /// <param name="enable">是否开启pad</param>
        /// <param name="color">pad颜色,RGB模式:0x00RRGGBB,YV12模式:0x00YUV</param>
        /// <returns>成功返回ture，失败返回false</returns>
        public bool SetVideoPadAndColor(uint enable, uint color)
        {
            string function_name = "Player_SetVideoPadAndColor";
            // enable is sent as a 32-bit number rather than a bool. color packs all channels into
            // one uint; for example, 0x00FF0000 in RGB mode is pure red.
            Object[] paras_object = new Object[] {
                this.Player,
                enable,
                color
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(uint),
                typeof(uint)

            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 设置视频的最大显示帧率
        /// </summary>
        /// <param name="fps">最大显示帧率,范围1-120fps,设置120帧以上给出一个固定的显示帧率,此函数是为了偷帧设置的</param>
        /// <returns>成功返回ture，失败返回false</returns>
        public bool SetVideoMaxShowRate(uint fps)
        {
            //此处是抽帧可以超过原视频的最大帧率，SetVideoFrameRate是不抽帧时的移频
            string function_name = "Player_SetVideoMaxShowRate";
            // fps is not clamped here, so the 1 to 120 range and the handling of higher values are
            // left to the native side.
            Object[] paras_object = new Object[] {
                this.Player,
                fps
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(uint)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 设置原始视频的最大显示帧率
        /// </summary>
        /// <param name="fps">最大显示帧率,范围1-120fps,设置120帧以上给出一个固定的显示帧率</param>
        /// <returns>成功返回ture，失败返回false</returns>
        public bool SetOrignalVideoMaxShowRate(uint fps)
        {
            //此处是抽帧是可以超过原视频的最大帧率，SetVideoFrameRate是不抽帧时的移频
            string function_name = "Player_SetOrignalVideoMaxShowRate";
            // Same shape as SetVideoMaxShowRate but calls a separate export.
            Object[] paras_object = new Object[] {
                this.Player,
                fps
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(uint)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        /// <summary>
        /// 设置视频的显示帧率,原始帧率是25帧情况下，设置为50帧就是帧余为25帧的时候显示（在Player_ChangeSpeed的支持下，实现变调变速）
        /// </summary>
        /// <param name="fps">要偏移的帧数，也就是缩放的视频长度，比如原始帧是25，设置成50的时候，就是把分子变为原视频的50/25=2倍率</param>
        /// <returns>成功返回ture，失败返回false</returns>
        public bool SetVideoFrameRate(uint fps)
        {
            //此处缩放同时变调用的(定频)
            string function_name = "Player_SetVideoFrameRate";
            // Unlike the other setters, this sends two uints: fps followed by a fixed 1u. The
            // literal must stay 1u, because a boxed int does not fit a uint parameter and
            // MethodInfo.Invoke would throw. For example, fps 50 on a 25 fps source goes out as
            // (50, 1).
            Object[] paras_object = new Object[] {
                this.Player,
                fps,
                1u
            };
            Type[] paras_type = new Type[] {
                typeof(IntPtr),
                typeof(uint),
                typeof(uint)
            };
            ModePass[] paras_modepass = new ModePass[] {
                ModePass.ByValue,
                ModePass.ByValue,
                ModePass.ByValue
            };
            Type retype = typeof(uint);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            return 1 == (uint)(Functions.Invoke(method_info, paras_object));
        }

        #endregion
    }
}
