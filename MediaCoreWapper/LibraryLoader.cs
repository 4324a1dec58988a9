/*
 * Keeps a single process-wide load of MediaCore.dll, taken from the current working directory on
 * the first GetModule call, and hands its module handle to every wrapper.
 */
using System;

namespace MediaCoreWapper
{
    class LibraryLoader : IDisposable
    {

        private static LibraryLoader instance = null;

        private static object _lock = new object();
        PlusModule module = new PlusModule();

        private LibraryLoader()
        {
            String dllpath = Environment.CurrentDirectory + @"\MediaCore.dll";
            module.LoadDll(dllpath);
        }
        static public IntPtr GetModule()
        {
            if (instance == null)
            {
                lock (_lock)
                {
                    // The second null check inside the lock stops two threads that both saw null
                    // from loading the library twice.
                    if (instance == null)
                        instance = new LibraryLoader();
                }
            }
            return instance.module.Module;
        }

        #region IDisposable Support

        private bool disposedValue = false; // 要检测冗余调用

        /// <summary>
        /// The disposing argument is ignored. The first call unloads the module, and disposedValue
        /// makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                module.UnLoadDll();
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
