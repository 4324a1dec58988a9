/*
 * Tests the loading layer of MediaCoreWapper: LibraryLoader, GifLibraryLoader and PlusModule load
 * a library, and PlusFunction builds MethodInfos for its exports and invokes them. Failed loads
 * are tried in a fresh AppDomain so the loader state of other tests does not interfere, and static
 * callbacks pass results back through SetData and GetData. The other tests check that a missing
 * export throws naming it, that stubs are not reused across libraries or threads, and that a
 * by-reference argument is written back.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MediaCoreWapper;
using Xunit;

namespace Tests
{
    public class LoaderTests
    {
        [Fact]
        public void WrapperWithoutMediaCoreThrowsNamingThePathTried()
        {
            // A fresh domain has its own LibraryLoader, so this load is not the one other tests made.
            AppDomain domain = AppDomain.CreateDomain("empty", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack runs the static method inside the new domain; its findings come back
                // only as domain data.
                domain.DoCallBack(CreatePlayerInEmptyFolder);
                // The message has to name the MediaCore.dll path under the temporary folder,
                // showing the loader searched the current directory.
                Assert.Contains(@"\MediaCore.dll", (string)domain.GetData("message"));
                Assert.Contains((string)domain.GetData("folder"), (string)domain.GetData("message"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Switches to a unique empty folder so the library cannot be found there, and records the
        /// folder and the exception message for the caller. If no exception is thrown, "message"
        /// stays unset and the caller's Contains fails on null.
        /// </summary>
        static void CreatePlayerInEmptyFolder()
        {
            string back = Environment.CurrentDirectory;
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
            AppDomain.CurrentDomain.SetData("folder", folder);
            try
            {
                new PlayerWapper();
            }
            catch (Exception e)
            {
                AppDomain.CurrentDomain.SetData("message", e.Message);
            }
            finally
            {
                Environment.CurrentDirectory = back;
                // The folder is still empty, so a non-recursive Delete succeeds; the directory is
                // restored first.
                Directory.Delete(folder);
            }
        }

        [Fact]
        public void CallingAnExportTheLibraryLacksThrowsNamingIt()
        {
            // Runs Media's static constructor so the current directory holds the library.
            Media.Video();
            var functions = new PlusFunction();
            functions.LoadDll(LibraryLoader.GetModule());
            // LoadFun takes the export name, parameter types, how each is passed and the return
            // type; a name the library lacks throws an Exception naming it.
            var e = Assert.Throws<Exception>(() => functions.LoadFun("Player_Rewind", new[] { typeof(IntPtr) }, new[] { ModePass.ByValue }, typeof(uint)));
            Assert.Contains("Player_Rewind", e.Message);

            // A stub built before the library was unloaded is not handed out for the next one.
            functions.LoadFun("Player_Create", new[] { typeof(uint) }, new[] { ModePass.ByValue }, typeof(IntPtr));
            functions.UnLoadDll();
            functions.LoadDll(GifLibraryLoader.GetModule());
            // GifLibraryLoader's module lacks Player_Create, so this has to throw instead of
            // returning the stub built against the unloaded library.
            e = Assert.Throws<Exception>(() => functions.LoadFun("Player_Create", new[] { typeof(uint) }, new[] { ModePass.ByValue }, typeof(IntPtr)));
            Assert.Contains("Player_Create", e.Message);
        }

        [Fact]
        public void StubsBuiltOnTwoThreadsAtOnceAreEachTheirOwn()
        {
            // GifWapper builds video2gif on the worker while the dialog builds getcurprocess.
            Media.Video();
            // Repeated 200 times to make an overlap of the two builds likely; the Barrier releases
            // both tasks together.
            for (int i = 0; i < 200; i++)
            {
                var functions = new PlusFunction();
                functions.LoadDll(GifLibraryLoader.GetModule());
                var start = new Barrier(2);
                Func<string, Task<MethodInfo>> build = name => Task.Run(() =>
                {
                    start.SignalAndWait();
                    return functions.LoadFun(name, new Type[0], new ModePass[0], typeof(int));
                });
                var stop = build("stopconver");
                var progress = build("getcurprocess");
                // Each MethodInfo has to carry the name it was asked for, not the one built by the
                // other thread.
                Assert.Equal("stopconver", stop.Result.Name);
                Assert.Equal("getcurprocess", progress.Result.Name);
            }
        }

        [Fact]
        public void ByRefArgumentReturnsWhatTheExportWritesThroughIt()
        {
            Media.Video();
            var module = new PlusModule();
            // The C math library supplies frexp, an export with a known result and a pointer
            // argument.
            module.LoadDll("libm.so.6");
            var functions = new PlusFunction();
            functions.LoadDll(module.Module);
            // frexp(8.0, &exponent) gives 0.5 and writes 4 into exponent.
            var frexp = functions.LoadFun("frexp", new[] { typeof(double), typeof(int) }, new[] { ModePass.ByValue, ModePass.ByRef }, typeof(double));
            object[] paras = { 8.0, 0 };
            Assert.Equal(0.5, functions.Invoke(frexp, paras));
            // Invoke copies the value written through the pointer back into the same array slot,
            // so paras[1] goes from 0 to 4.
            Assert.Equal(4, paras[1]);
            module.UnLoadDll();
        }
    }
}
