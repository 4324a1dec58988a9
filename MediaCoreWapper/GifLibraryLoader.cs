/*
 * Loads ffmpeg_cmd_ext.dll from the current working directory once per process, using a
 * double-checked lock around the lazily created instance, and returns its module handle.
 */
using System;

namespace MediaCoreWapper
{
    class GifLibraryLoader
    {
        private static GifLibraryLoader instance = null;
        private static object _lock = new object();
        PlusModule module = new PlusModule();

        private GifLibraryLoader()
        {
            // The path is resolved against Environment.CurrentDirectory, not the executable's
            // folder.
            String dllpath = Environment.CurrentDirectory + @"\ffmpeg_cmd_ext.dll";
            module.LoadDll(dllpath);
        }
        static public IntPtr GetModule()
        {
            if (instance == null)
            {
                lock (_lock)
                {
                    if (instance == null)
                        instance = new GifLibraryLoader();
                }
            }
            return instance.module.Module;
        }
    }
}
