/*
 * Drives a native video-to-GIF converter through three exports of the module returned by
 * GifLibraryLoader.GetModule, resolving each one on demand through a PlusFunction stub.
 * StartConvert sends six UTF-8 byte arrays and returns the native int unchanged. Stop and
 * GetProgress take no arguments. All three share one Functions instance, whose LoadFun is
 * synchronized, so stubs can be built from different threads without interfering.
 */
using System;
using System.Text;
using System.Reflection.Emit;

namespace MediaCoreWapper.Wappers
{
    public  class GifWapper
    {
        PlusFunction Functions;
        public GifWapper(bool _logflag=false)
        {
            Functions = new PlusFunction();
            // PlusFunction.LoadDll throws when GetModule yields IntPtr.Zero, so a missing library
            // surfaces in the constructor.
            Functions.LoadDll(GifLibraryLoader.GetModule());
        }
        /// <summary>
        /// 转换视频为gif,视频的长宽高为输入有限值，不可以为零和负数
        /// </summary>
        /// <param name="video_path">视频的路径</param>
        /// <param name="gif_path">生成的gif的路径</param>
        /// <param name="start_time">视频的起始时间</param>
        /// <param name="cut_len">视频截取的长度</param>
        /// <param name="output_size">输出视频的长、宽</param>
        /// <param name="frame_rate">输出视频的帧率</param>
        public int StartConvert(string video_path, string gif_path, string start_time,
                                    string cut_len, string output_size, string frame_rate)
        {
            string function_name = "video2gif";
            // All six inputs, including the time, length, size and rate values, are text converted
            // to UTF-8 bytes by Common.PathToEncodingBytes, so numbers must already be formatted
            // as strings by the caller.
            Object[] paras_object = new Object[] {
            Common.PathToEncodingBytes(video_path, System.Text.Encoding.UTF8),
            Common.PathToEncodingBytes(gif_path, System.Text.Encoding.UTF8),
            Common.PathToEncodingBytes(start_time, System.Text.Encoding.UTF8),
            Common.PathToEncodingBytes(cut_len, System.Text.Encoding.UTF8),
            Common.PathToEncodingBytes(output_size, System.Text.Encoding.UTF8),
            Common.PathToEncodingBytes(frame_rate, System.Text.Encoding.UTF8)
                };
                        Type[] paras_type = new Type[] {
            typeof(byte[]),
            typeof(byte[]),
            typeof(byte[]),
            typeof(byte[]),
            typeof(byte[]),
            typeof(byte[]),

                };
        ModePass[] paras_modepass = new ModePass[] {
            ModePass.ByValue,
            ModePass.ByValue,
            ModePass.ByValue,
            ModePass.ByValue,
            ModePass.ByValue,
            ModePass.ByValue
                };
        Type retype = typeof(int);
        var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // The int result is returned as is, without any mapping to success or failure.
            return (int)(Functions.Invoke(method_info, paras_object));
        }
        /// <summary>
        /// 停止转换
        /// </summary>
        public bool Stop()
        {
            string function_name = "stopconver";
            Object[] paras_object = new Object[] {
            };
            // The empty arrays give a stub with no parameters, so Invoke receives an empty
            // argument array.
            Type[] paras_type = new Type[] {
                };

            ModePass[] paras_modepass = new ModePass[] {
                };
            Type retype = typeof(int);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // Only a native result of exactly 1 maps to true; any other value, such as 0 or -1,
            // gives false.
            return 1 == (int)(Functions.Invoke(method_info, paras_object));
        }
        /// <summary>
        /// 得到转换进度
        /// </summary>
        /// <returns></returns>
        public int GetProgress()
        {
            string function_name = "getcurprocess";
            Object[] paras_object = new Object[] {
            };
            Type[] paras_type = new Type[] {
                };
            ModePass[] paras_modepass = new ModePass[] {
                };
            Type retype = typeof(int);
            var method_info = Functions.LoadFun(function_name, paras_type, paras_modepass, retype);
            // Progress is returned as the raw native int, with no scaling or range check.
            return (int)(Functions.Invoke(method_info, paras_object));
        }
    }
}
