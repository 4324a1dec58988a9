/*
 * Collects the UInt32 codes passed to the native MediaCore calls: CFLAG bits for the Create
 * functions, video and audio encoding ids for the format setters, profile numbers per codec, and
 * frame-rate flags. Only the CFLAG values are bit flags meant to be combined; the others are
 * single choices.
 */
using System;

namespace MediaCoreWapper
{
    public class MediaCoreEnum
    {

        //context type, also the converter create flag
        public const UInt32 CFLAG_VIDEO = 0x00000001;
        /// <summary>
        /// Each CFLAG_ value below CFLAG_ALL occupies its own bit, so flags combine with | and are
        /// tested with &amp;.
        /// </summary>
        public const UInt32 CFLAG_AUDIO = 0x00000002;
        public const UInt32 CFLAG_IMAGE = 0x00000004;
        public const UInt32 CFLAG_INTER_SUBTITLE = 0x00000008;
        public const UInt32 CFLAG_OUTER_SUBTITLE = 0x00000010;
        public const UInt32 CFLAG_CLOSED_CAPTION = 0x00000020;
        public const UInt32 CFLAG_VIDEO_EFFECT = 0x00000040;
        public const UInt32 CFLAG_AUDIO_EFFECT = 0x00000080;
        public const UInt32 CFLAG_VIDEO_WATERMARK = 0x00000100;
        /// <summary>
        /// All 32 bits are set, including bits no named flag uses, which is why the NO* masks start
        /// from it.
        /// </summary>
        public const UInt32 CFLAG_ALL = 0xFFFFFFFF;

        /// <summary>
        /// Equals 0x3: video and audio only.
        /// </summary>
        public const UInt32 CFLAG_SMALL = CFLAG_VIDEO | CFLAG_AUDIO;
        /// <summary>
        /// Closed captions are not included.
        /// </summary>
        public const UInt32 CFLAG_DEFAULT = CFLAG_VIDEO | CFLAG_AUDIO | CFLAG_INTER_SUBTITLE | CFLAG_OUTER_SUBTITLE;
        /// <summary>
        /// CFLAG_DEFAULT above works out to 0x1 | 0x2 | 0x8 | 0x10 = 0x1B. This mask clears the two
        /// subtitle bits and the closed-caption bit: 0xFFFFFFFF &amp; ~0x8 &amp; ~0x10 &amp; ~0x20
        /// = 0xFFFFFFC7.
        /// </summary>
        public const UInt32 CFLAG_NOSUBTITLE = CFLAG_ALL & ~CFLAG_INTER_SUBTITLE & ~CFLAG_OUTER_SUBTITLE & ~CFLAG_CLOSED_CAPTION;
        /// <summary>
        /// Clears only the two effect bits, giving 0xFFFFFF3F; the subtitle and watermark bits stay
        /// set.
        /// </summary>
        public const UInt32 CFLAG_NOEFFECT = CFLAG_ALL & ~CFLAG_VIDEO_EFFECT & ~CFLAG_AUDIO_EFFECT;

        //encoding method
        public const UInt32 ENCODE_FORMAT_DEFAULT = 0x00000000;

        // video encoding method enum
        public const UInt32 VIDEO_ENCODE_RAW = 0x0000000E;	//  /* rawvideo */
        /// <summary>
        /// Video ids are distinct values, not bits, so OR-ing two gives no listed code. For
        /// example, MP1V | MP2V = 0x1 | 0x2 = 0x3, which no constant defines.
        /// </summary>
        public const UInt32 VIDEO_ENCODE_MP1V = 0x00000001;	//  /* mpeg1video */
        public const UInt32 VIDEO_ENCODE_MP2V = 0x00000002;	//  /* mpeg2video */
        public const UInt32 VIDEO_ENCODE_H263 = 0x00000005;
        public const UInt32 VIDEO_ENCODE_MP4V = 0x0000000D;	//  /* mpeg4 */
        public const UInt32 VIDEO_ENCODE_MP43 = 0x00000011;	//  /* msmpeg4v3 */
        public const UInt32 VIDEO_ENCODE_WMV7 = 0x00000012;	//  /* mswmv1 */
        public const UInt32 VIDEO_ENCODE_WMV8 = 0x00000013;	//  /* mswmv2 */
        public const UInt32 VIDEO_ENCODE_FLV1 = 0x00000016;	//  /* flv1 */
        public const UInt32 VIDEO_ENCODE_H264 = 0x0000001C;	//  /* h264 */
        public const UInt32 VIDEO_ENCODE_VP8 = 0x0000008D;	//  /* VP8 */
        public const UInt32 VIDEO_ENCODE_XVID = 0x44495658;	//  /* xvid method id */
        public const UInt32 VIDEO_ENCODE_DX50 = 0x30355844;	//  /* divx method id */

        //audio method enum
        public const UInt32 AUDIO_ENCODE_PCM16 = 0x00010000; //   /* pcm_s16le */
        /// <summary>
        /// Audio ids are likewise single values; PCM24 differs from PCM16 only in its low bits,
        /// 0x0C.
        /// </summary>
        public const UInt32 AUDIO_ENCODE_PCM24 = 0x0001000C; //   /* pcm_s32le with 24 valid bits */
        public const UInt32 AUDIO_ENCODE_MP2 = 0x00015000;	//    /* mp2 */
        public const UInt32 AUDIO_ENCODE_MP3 = 0x00015001;	//    /* mp3 */
        public const UInt32 AUDIO_ENCODE_AAC = 0x00015002;    //  /* aac */
        public const UInt32 AUDIO_ENCODE_AC3 = 0x00015003;    //  /* ac3 */
        public const UInt32 AUDIO_ENCODE_DTS = 0x00015004;    //  /* dts */
        public const UInt32 AUDIO_ENCODE_VORBIS = 0x00015005;    //  /* vorbis */
        public const UInt32 AUDIO_ENCODE_WMA7 = 0x00015007;	//  /* wmav1 */
        public const UInt32 AUDIO_ENCODE_WMA8 = 0x00015008;	//  /* wmav2 */
        public const UInt32 AUDIO_ENCODE_FLAC = 0x0001500C;    //  /* flac */

        //////////////////////////////////////////////////////////////////////////
        //profile define video
        //MPEG2
        public const UInt32 PROFILE_MPEG2_SIMPLE = 5;
        /// <summary>
        /// MPEG2 numbers do not follow the order simple, main, high: SIMPLE is 5, MAIN 4 and HIGH
        /// 1.
        /// </summary>
        public const UInt32 PROFILE_MPEG2_MAIN = 4;
        public const UInt32 PROFILE_MPEG2_HIGH = 1;

        //MPEG4
        public const UInt32 PROFILE_MPEG4_SIMPLE = 0;
        /// <summary>
        /// Profile values repeat across codecs. For example, 0 is PROFILE_MPEG4_SIMPLE,
        /// PROFILE_VP8_SIMPLE, PROFILE_MP3_MONO and PROFILE_AAC_MAIN, so a profile only means
        /// something together with its encoding id.
        /// </summary>
        public const UInt32 PROFILE_MPEG4_CORE = 2;
        public const UInt32 PROFILE_MPEG4_MAIN = 3;
        public const UInt32 PROFILE_MPEG4_ADVRT = 9;
        public const UInt32 PROFILE_MPEG4_ADVCORE = 12;
        public const UInt32 PROFILE_MPEG4_ADVSMP = 15;

        //H264
        public const UInt32 PROFILE_H264_FAST = 11;
        /// <summary>
        /// H264 values are spaced irregularly, from 11 to 144, so they cannot be treated as a
        /// contiguous range.
        /// </summary>
        public const UInt32 PROFILE_H264_BASELINE = 66;
        public const UInt32 PROFILE_H264_MAIN = 77;
        public const UInt32 PROFILE_H264_HIGH = 100;
        public const UInt32 PROFILE_H264_HIGH10 = 110;
        public const UInt32 PROFILE_H264_HIGH422 = 122;
        public const UInt32 PROFILE_H264_HIGH444 = 144;

        //VP8
        public const UInt32 PROFILE_VP8_SIMPLE = 0;
        public const UInt32 PROFILE_VP8_NONAME1 = 1;
        public const UInt32 PROFILE_VP8_NONAME2 = 2;
        public const UInt32 PROFILE_VP8_NONAME3 = 3;

        //Audio, MP3
        public const UInt32 PROFILE_MP3_MONO = 0;
        public const UInt32 PROFILE_MP3_STEREO = 1;
        public const UInt32 PROFILE_MP3_JOINT_STEREO = 2;

        //Audio, AAC
        public const UInt32 PROFILE_AAC_MAIN = 0;
        public const UInt32 PROFILE_AAC_LOW = 1;
        public const UInt32 PROFILE_AAC_SSR = 2;
        public const UInt32 PROFILE_AAC_LTP = 3;
        public const UInt32 PROFILE_AAC_HE = 4;
        /// <summary>
        /// AAC values run from 0 to 4 and then jump to 28, 22 and 38, which are listed out of
        /// numeric order.
        /// </summary>
        public const UInt32 PROFILE_AAC_HE_V2 = 28;
        public const UInt32 PROFILE_AAC_LD = 22;
        public const UInt32 PROFILE_AAC_ELD = 38;


        //////////////////////////////////////////////////////////////////////////
        //frame rate define video

        //frame number may be reduced
        public const UInt32 FRAMERATE_REDUCED = 0;

        //frame number keeping
        public const UInt32 FRAMERATE_CONSTANCE = 1;

    }
}
