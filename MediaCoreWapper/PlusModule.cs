/*
 * Loads a native library by path with LoadLibrary, exposes the resulting handle through Module,
 * and frees it with FreeLibrary on unload.
 */
using System;
using System.Runtime.InteropServices;

namespace MediaCoreWapper
{
    /// <summary>
    /// 函数库模块类
    /// </summary>
    class PlusModule
    {
        private IntPtr hModule = IntPtr.Zero;

        /// <summary> 
        /// 加载导出函数库 
        /// </summary> 
        /// <param name="lpFileName">导出函数库的完整路径</param> 
        public void LoadDll(String lpFileName)
        {
            // LoadLibrary yields IntPtr.Zero on failure, which becomes an exception that names the
            // path.
            this.hModule = LoadLibrary(lpFileName);
            if (this.hModule == IntPtr.Zero)
            {
                throw (new Exception("没有找到：" + lpFileName + "."));
            }
        }

        /// <summary> 
        /// 获取模块句柄 
        /// </summary> 
        public IntPtr Module
        {
            get
            {
                return this.hModule;
            }
        }

        /// <summary> 
        /// 卸载导出函数库 
        /// </summary> 
        public void UnLoadDll()
        {
            // FreeLibrary's result is ignored. The handle is then reset, so Module reads
            // IntPtr.Zero afterwards.
            FreeLibrary(this.hModule);
            this.hModule = IntPtr.Zero;
        }
        #region DLL导入函数声明
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string lpFileName);
        [DllImport("kernel32", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);
        #endregion
    }
}
