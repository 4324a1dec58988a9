/*
 * Wraps a native media-information object from the LibraryLoader module via Info_* exports called
 * with StdCall through PlusFunction. Create stores the handle in Info, Open gives it a file name
 * as UTF-8 bytes, and the query calls then read from it; Release hands the handle back.
 * GetVideoImage returns a native pointer that FreeVideoImage takes back together with the same
 * handle. Only Create, Release and Open are logged; the image and format queries write nothing,
 * even with logging on.
 */
using System;
using System.Text;

namespace MediaCoreWapper
{
    public class MediaInfoWapper
    {
        //Dll句柄
        private IntPtr Info;
        /// <summary>
        /// Bound to the shared MediaCore module; each export is looked up by name on every call.
        /// </summary>
        private PlusFunction Functions;
        private bool logflag = false;

        public MediaInfoWapper(bool _logflag = false)
        {
            Functions = new PlusFunction();
            Functions.LoadDll(LibraryLoader.GetModule());
            logflag = _logflag;
        }

        /// <summary>
        /// Renders name(arg,...) with ToString; the Open line shows System.Byte[] in place of the
        /// file name.
        /// </summary>
        private void LogMessage(string functionName, object[] paras)
        {
            string text = functionName + "(";
            for (int i = 0; i < paras.Length; ++i)
            {
                Object x = paras[i];
                text += x.ToString();
                if (i != paras.Length - 1)
                {
                    text += ",";
                }
            }
            text += ")";
            LogMessage(text, MessageLogger.MessageLevel.Normal);
        }

        /// <summary>
        /// Log lines are tagged MediaInfoWapper and written only while logflag is true.
        /// </summary>
        private void LogMessage(string msg, MessageLogger.MessageLevel level = MessageLogger.MessageLevel.Normal)
        {
            if (logflag)
            {
                MessageLogger.GetInstance().LogMessage("MediaInfoWapper", msg, level);
            }
        }

        #region 导出函数

        /// <summary>
        /// The flag is a CFLAG_* mask from MediaCoreEnum, the same kind ConverterWapper.Create
        /// takes. The result becomes the handle that all other Info_* calls receive.
        /// </summary>
        public void Create(UInt32 flag)
        {
            string functionName = "Info_Create";
            object[] paras = { flag };
            Type[] argTypes = { typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(System.IntPtr);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            Info = (IntPtr)Functions.Invoke(f, paras);
        }

        public void Release()
        {
            string functionName = "Info_Release";
            object[] paras = { Info };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(void);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            Functions.Invoke(f, paras);
        }

       
        	/// <summary>
        	/// The name passes through Common.PathToEncodingBytes, so it reaches native code as
        	/// UTF-8 bytes. The result is true only for a native return of exactly 1.
        	/// </summary>
        	public bool	Open(string filename)
        {
            string functionName = "Info_Open";
            Byte[] byte_in = Common.PathToEncodingBytes(filename, Encoding.UTF8);
            object[] paras = { Info, byte_in };
            Type[] argTypes = { typeof(IntPtr), typeof(Byte[])};
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue};
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        	/// <summary>
        	/// The result is the raw pointer from Info_GetVideoImage, returned unchanged; the
        	/// caller holds it until handing it to FreeVideoImage.
        	/// </summary>
        	public IntPtr GetVideoImage(UInt64 time, UInt32 fast, UInt32 width, UInt32 height)
        {
            string functionName = "Info_GetVideoImage";
            // Arguments go in the order handle, time, fast, width, height.
            object[] paras = { Info, time, fast, width, height };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt64), typeof(UInt64), typeof(UInt64), typeof(UInt64)};
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue, ModePass.ByValue, ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(IntPtr);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return (IntPtr)Functions.Invoke(f, paras);
        }

        	/// <summary>
        	/// Passes both the info handle and the image pointer, in that order.
        	/// </summary>
        	public bool	FreeVideoImage(IntPtr image)
        {
            string functionName = "Info_FreeVideoImage";
            object[] paras = { Info, image };
            Type[] argTypes = { typeof(IntPtr), typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue};
            Type returnType = typeof(UInt32);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        	/// <summary>
        	/// Returns the raw UInt32 code with no mapping on this side.
        	/// </summary>
        	public UInt32 GetVideoFormat()
        {
            string functionName = "Info_GetVideoFormat";
            object[] paras = { Info };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(UInt32);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            // Unboxing needs Invoke to return a boxed UInt32, matching returnType.
            return (UInt32)Functions.Invoke(f, paras);
        }

        	/// <summary>
        	/// Has the same shape as GetVideoFormat, reading the Info_GetAudioFormat export.
        	/// </summary>
        	public UInt32 GetAudioFormat()
        {
            string functionName = "Info_GetAudioFormat";
            object[] paras = { Info };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(UInt32);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return (UInt32)Functions.Invoke(f, paras);
        }

        	/// <summary>
        	/// Returns the native bitrate value as is; no unit conversion happens here.
        	/// </summary>
        	public UInt32 GetVideoBitRate()
        {
            string functionName = "Info_GetVideoBitRate";
            object[] paras = { Info };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(UInt32);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return (UInt32)Functions.Invoke(f, paras);
        }
        #endregion
    }
}
