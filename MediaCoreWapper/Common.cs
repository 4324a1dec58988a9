/*
 * Turns a string into bytes in a target encoding by finding a system encoding that can represent
 * it. ConverterWapper and MediaInfoWapper use it to pass paths and names to native code as UTF-8
 * byte arrays.
 */
using System;
using System.Text;
using System.Linq;

namespace MediaCoreWapper
{
    class Common
    {
        /// <summary>
        /// 得到unicode字符串转换为UTF-8的字节的序列
        /// </summary>
        /// <param name="filename">unicode字符串</param>
        /// <param name="DstEncoding">目标字符串编码格式</param>
        public static Byte[] PathToEncodingBytes(String filename, Encoding DstEncoding)
        {
            //得到系统支持的所有编码方式
            EncodingInfo[] ency = Encoding.GetEncodings();
            Byte[] orgin_bytes = null;
            Byte[] dst_bytes = null;
            int i = 0;
            EncodingInfo encd = null;
            // Encodings are tried in the order Encoding.GetEncodings returns them. A '?' byte, the
            // usual replacement for characters an encoder cannot map, rejects that try and moves
            // on to the next encoding.
            do
            {
                encd = ency[i++];
                orgin_bytes = encd.GetEncoding().GetBytes(filename);
                dst_bytes = Encoding.Convert(encd.GetEncoding(), DstEncoding, orgin_bytes);
            }
            while (orgin_bytes.Contains((byte)'?') || dst_bytes.Contains((byte)'?'));
            return dst_bytes;
        }
    }
}
