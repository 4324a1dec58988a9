/*
 * Wraps a native configuration object exported by the module that LibraryLoader loads, calling its
 * Config_* functions through a PlusFunction bound to that module. Create stores the returned
 * handle in Config, every setter passes that handle as its first argument, and Release hands it
 * back, so Create must run before any setter. Each call builds its argument values, types and pass
 * modes as parallel arrays, logs the call when logging is on, then looks up the export by name and
 * invokes it with StdCall. GetConfig exposes the handle so it can be given to ConverterWapper.Open
 * as that method's last argument.
 */
using System;

namespace MediaCoreWapper
{
    public class ConfigWapper
    {
        //Dll句柄
        private IntPtr Config;
        /// <summary>
        /// Bound to the shared module handle in the constructor; every wrapper method resolves its
        /// export through it.
        /// </summary>
        private PlusFunction Functions;
        /// <summary>
        /// When false, neither log overload touches MessageLogger, so no log file is created on
        /// behalf of this object.
        /// </summary>
        private bool logflag = false;

        /// <summary>
        /// LibraryLoader.GetModule loads MediaCore.dll on the first call in the process, and later
        /// wrappers reuse the same module.
        /// </summary>
        public ConfigWapper(bool _logflag = false)
        {
            Functions = new PlusFunction();
            Functions.LoadDll(LibraryLoader.GetModule());
            logflag = _logflag;
        }

        /// <summary>
        /// Formats a call as name(arg1,arg2,...) using each argument's ToString. For example,
        /// SetVideoSize(1280, 720) on handle 0x1234 gives Config_SetVideoSize(4660,1280,720),
        /// because IntPtr prints in decimal. The string is built even when logging is off.
        /// </summary>
        private void LogMessage(string functionName, object[] paras)
        {
            string text = functionName + "(";
            for (int i = 0; i < paras.Length; ++i)
            {
                Object x = paras[i];
                text += x.ToString();
                // The comma is skipped after the last argument, and an empty array gives just
                // name().
                if (i != paras.Length - 1)
                {
                    text += ",";
                }
            }
            text += ")";
            LogMessage(text, MessageLogger.MessageLevel.Normal);
        }

        /// <summary>
        /// All log lines from this class carry the module tag ConfigWapper.
        /// </summary>
        private void LogMessage(string msg, MessageLogger.MessageLevel level = MessageLogger.MessageLevel.Normal)
        {
            if (logflag)
            {
                MessageLogger.GetInstance().LogMessage("ConfigWapper", msg, level);
            }
        }

        /// <summary>
        /// Returns IntPtr.Zero until Create has run.
        /// </summary>
        public IntPtr GetConfig()
        {
            return Config;
        }

        /// <summary>
        /// Config_Create takes no arguments, and its result replaces any handle held before.
        /// </summary>
        public void Create()
        {
            string functionName = "Config_Create";
            object[] paras = {};
            Type[] argTypes = {};
            ModePass[] modePasses = { };
            Type returnType = typeof(System.IntPtr);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            // The cast unboxes, so Invoke must return a boxed IntPtr, as returnType declares.
            Config = (IntPtr)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// Passes the current handle to Config_Release; the native call returns nothing.
        /// </summary>
        public void Release()
        {
            string functionName = "Config_Release";
            object[] paras = { Config };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(void);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            Functions.Invoke(f, paras);
        }

        /// <summary>
        /// MediaCoreEnum's VIDEO_ENCODE_* constants are UInt32 codes of this kind, for example
        /// VIDEO_ENCODE_H264 = 0x1C. Like every setter here, this reports success only when the
        /// native result is exactly 1, so 0 or any other value gives false.
        /// </summary>
        public Boolean SetVideoFormat(UInt32 format)
        {
            string functionName = "Config_SetVideoFormat";
            object[] paras = { Config, format };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            // Unboxing with (UInt32) requires Invoke to return a boxed UInt32 matching returnType;
            // any other boxed integer type would throw InvalidCastException.
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// MediaCoreEnum's AUDIO_ENCODE_* constants, such as AUDIO_ENCODE_AAC = 0x15002, are codes
        /// of this kind.
        /// </summary>
        public Boolean SetAudioFormat(UInt32 format)
        {
            string functionName = "Config_SetAudioFormat";
            object[] paras = { Config, format };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// Width and height go as two separate UInt32 arguments after the handle, in that order.
        /// </summary>
        public Boolean SetVideoSize(UInt32 width, UInt32 height)
        {
            string functionName = "Config_SetVideoSize";
            object[] paras = { Config, width, height };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// The bitrate is passed through unchanged; no range is checked on this side.
        /// </summary>
        public Boolean SetVideoBitRate(UInt32 bitrate)
        {
            string functionName = "Config_SetVideoBitRate";
            object[] paras = { Config, bitrate };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// Profile numbers overlap between codecs in MediaCoreEnum. For example, 0 is both
        /// PROFILE_MPEG4_SIMPLE and PROFILE_VP8_SIMPLE, so the value only has meaning together with
        /// the chosen video format.
        /// </summary>
        public Boolean SetVideoProfile(UInt32 profile)
        {
            string functionName = "Config_SetVideoProfile";
            object[] paras = { Config, profile };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// MediaCoreEnum defines FRAMERATE_REDUCED = 0 and FRAMERATE_CONSTANCE = 1 for this flag.
        /// </summary>
        public Boolean SetVideoFrameRateFlag(UInt32 flag)
        {
            string functionName = "Config_SetVideoFrameRateFlag";
            object[] paras = { Config, flag };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// Sent as a plain UInt32, so a fractional frame rate cannot be expressed through this
        /// wrapper.
        /// </summary>
        public Boolean SetVideoFrameRate(UInt32 framerate)
        {
            string functionName = "Config_SetVideoFrameRate";
            object[] paras = { Config, framerate };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// The channel count is passed through unchanged.
        /// </summary>
        public Boolean SetAudioChannels(UInt32 chs)
        {
            string functionName = "Config_SetAudioChannels";
            object[] paras = { Config, chs };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// The sample rate is passed as one UInt32 after the handle.
        /// </summary>
        public Boolean SetAudioSampleRate(UInt32 srate)
        {
            string functionName = "Config_SetAudioSampleRate";
            object[] paras = { Config, srate };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// Shares its argument layout with SetVideoBitRate; only the export name differs.
        /// </summary>
        public Boolean SetAudioBitRate(UInt32 bitrate)
        {
            string functionName = "Config_SetAudioBitRate";
            object[] paras = { Config, bitrate };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// The index is passed through with no bounds check here.
        /// </summary>
        public Boolean SetAudioIndex(UInt32 index)
        {
            string functionName = "Config_SetAudioIndex";
            object[] paras = { Config, index };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// Volume is passed as a raw UInt32, and no scaling happens on this side.
        /// </summary>
        public Boolean SetAudioVolume(UInt32 volume)
        {
            string functionName = "Config_SetAudioVolume";
            object[] paras = { Config, volume };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// Follows the same handle-plus-UInt32 pattern as the other setters, and is true only for a
        /// native result of 1.
        /// </summary>
        public Boolean SetVideoQuality(UInt32 quality)
        {
            string functionName = "Config_SetVideoQuality";
            object[] paras = { Config, quality };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }
    }
}
