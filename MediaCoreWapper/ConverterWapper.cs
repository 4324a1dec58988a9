/*
 * Drives a native conversion object from the module LibraryLoader loads, through Converter_*
 * exports called with StdCall via PlusFunction. Create takes a CFLAG_* bitmask from MediaCoreEnum
 * and stores the returned handle in Converter. Open then passes the input name, output name,
 * format string and a configuration handle such as ConfigWapper.GetConfig returns, and Start,
 * Pause, Close and the status calls all pass the same handle. Strings reach native code as UTF-8
 * byte arrays produced by Common.PathToEncodingBytes. Boolean results are true only when the
 * native call returns exactly 1.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace MediaCoreWapper
{
    public class ConverterWapper
    {
        //Dll句柄
        private IntPtr Converter;
        /// <summary>
        /// Bound to the shared MediaCore module; exports are resolved by name on every call.
        /// </summary>
        private PlusFunction Functions;
        /// <summary>
        /// Can be changed later through setLogEnable.
        /// </summary>
        private bool logflag = false;

        public ConverterWapper(bool _logflag = false)
        {

            Functions = new PlusFunction();
            Functions.LoadDll(LibraryLoader.GetModule());
            logflag = _logflag;
        }

        /// <summary>
        /// Builds name(arg,...) from each argument's ToString. Byte arrays print as System.Byte[],
        /// so the Open log line shows no paths.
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
        /// Log lines from this class are tagged ConverterWapper.
        /// </summary>
        private void LogMessage(string msg, MessageLogger.MessageLevel level = MessageLogger.MessageLevel.Normal)
        {
            if (logflag)
            {
                MessageLogger.GetInstance().LogMessage("ConverterWapper", msg, level);
            }
        }

        /// <summary>
        /// Takes effect from the next call onward, because each method checks logflag only at the
        /// moment it logs.
        /// </summary>
        public void setLogEnable(bool flag)
        {
            logflag = flag;
        }
        #region 导出函数

        /// <summary>
        /// For example, Create(MediaCoreEnum.CFLAG_DEFAULT) passes 0x1B, asking for video, audio
        /// and both subtitle kinds but no closed captions.
        /// </summary>
        public void Create(UInt32 flag)
        {
            string functionName = "Converter_Create";
            object[] paras = { flag };
            Type[] argTypes = { typeof(UInt32) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(System.IntPtr);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            // The result becomes the handle that every later Converter_* call receives.
            Converter = (IntPtr)Functions.Invoke(f, paras);
        }

        public void Release()
        {
            string functionName = "Converter_Release";
            object[] paras = { Converter };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(void);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            Functions.Invoke(f, paras);
        }

        /// <summary>
        /// All three strings go through the same encoding search, so each is sent as UTF-8 bytes.
        /// The Config argument is passed untouched as the last parameter.
        /// </summary>
        public Boolean Open(string iname, string oname, string format, IntPtr Config)
        {
            string functionName = "Converter_Open";
            Byte[] byte_in = Common.PathToEncodingBytes(iname, Encoding.UTF8);
            Byte[] byte_out = Common.PathToEncodingBytes(oname, Encoding.UTF8);
            Byte[] byte_format = Common.PathToEncodingBytes(format, Encoding.UTF8);
            // Order matters: the converter handle comes first, then input, output, format and
            // configuration, matching argTypes position by position.
            object[] paras = { Converter, byte_in, byte_out, byte_format, Config };
            Type[] argTypes = { typeof(IntPtr), typeof(Byte[]), typeof(Byte[]), typeof(Byte[]), typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue, ModePass.ByValue, ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// Both values are 64-bit and passed unchanged; this side applies no unit conversion and
        /// does not check that length is non-zero.
        /// </summary>
        public Boolean SetSplitTime(UInt64 start, UInt64 length)
        {
            string functionName = "Converter_SetSplitTime";
            object[] paras = { Converter, start, length };
            Type[] argTypes = { typeof(IntPtr), typeof(UInt64), typeof(UInt64) };
            ModePass[] modePasses = { ModePass.ByValue, ModePass.ByValue, ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// Like Close and Pause, this takes only the handle and maps a native 1 to true.
        /// </summary>
        public Boolean Start()
        {
            string functionName = "Converter_Start";
            object[] paras = { Converter };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        public Boolean Close()
        {
            string functionName = "Converter_Close";
            object[] paras = { Converter };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        public Boolean Pause()
        {
            string functionName = "Converter_Pause";
            object[] paras = { Converter };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(UInt32);
            LogMessage(functionName, paras);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// Unlike the calls above, this method and GetConvertTime write nothing to the log, even
        /// when logging is on.
        /// </summary>
        public Boolean IsCompleted()
        {
            string functionName = "Converter_IsCompleted";
            object[] paras = { Converter };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(UInt32);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return 1 == (UInt32)Functions.Invoke(f, paras);
        }

        /// <summary>
        /// The native result is unboxed as ulong, so Invoke must return a boxed UInt64 for the
        /// declared returnType. The value is returned as is, without scaling.
        /// </summary>
        public ulong GetConvertTime()
        {
            string functionName = "Converter_GetConvertTime";
            object[] paras = { Converter };
            Type[] argTypes = { typeof(IntPtr) };
            ModePass[] modePasses = { ModePass.ByValue };
            Type returnType = typeof(ulong);
            var f = Functions.LoadFun(functionName, argTypes, modePasses, returnType, System.Runtime.InteropServices.CallingConvention.StdCall);
            return (ulong)Functions.Invoke(f, paras);
        }
        #endregion
    }
}
