/*
 * Stand-in for the native media engine MediaCore.dll (Player_*, Config_*, Converter_*, Info_*),
 * built as a shared object named MediaCore.dll. The media work is handed on to Debian's ffmpeg
 * and ffprobe programs. Times are milliseconds; success is 1, failure 0.
 * There is no renderer here: Player_SetVideoView, Player_UpdateVideoFrame, Player_ShowVideoFrame,
 * the pad colour, the show-rate setters and the volume only keep their values, and playing is a
 * play clock (position + elapsed time x speed, ending at the duration).
 * Converter_Open's format is kept; the container follows the output file's extension.
 */
#include "proc.h"
#include <pthread.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>


/* MediaCoreEnum's VIDEO_ENCODE_ and AUDIO_ENCODE_ codes with ffmpeg's codec and encoder names. */
static const struct { uint code; const char *name, *encoder; } codecs[] = {
    {0x1C, "h264", "libx264"}, {0x0D, "mpeg4", "mpeg4"}, {0x01, "mpeg1video", "mpeg1video"},
    {0x02, "mpeg2video", "mpeg2video"}, {0x05, "h263", "h263"}, {0x11, "msmpeg4v3", "msmpeg4"},
    {0x12, "wmv1", "wmv1"}, {0x13, "wmv2", "wmv2"}, {0x16, "flv1", "flv"}, {0x8D, "vp8", "libvpx"},
    {0x0E, "rawvideo", "rawvideo"}, {0x00010000, "pcm_s16le", "pcm_s16le"},
    {0x0001000C, "pcm_s24le", "pcm_s24le"}, {0x00015000, "mp2", "mp2"},
    {0x00015001, "mp3", "libmp3lame"}, {0x00015002, "aac", "aac"}, {0x00015003, "ac3", "ac3"},
    {0x00015004, "dts", "dca"}, {0x00015005, "vorbis", "libvorbis"}, {0x00015007, "wmav1", "wmav1"},
    {0x00015008, "wmav2", "wmav2"}, {0x0001500C, "flac", "flac"}};

static uint codec_code(const char *name)
{
    for (size_t i = 0; i < sizeof codecs / sizeof *codecs; i++)
        if (strcmp(codecs[i].name, name) == 0)
            return codecs[i].code;
    return 0;
}

static const char *encoder(uint code)
{
    for (size_t i = 0; i < sizeof codecs / sizeof *codecs; i++)
        if (codecs[i].code == code)
            return codecs[i].encoder;
    return NULL;
}

typedef struct {
    char *path;
    ulong duration;
    uint width, height, ar_x, ar_y, bitrate, fps_num, fps_den;
    int has_video, has_audio;
    char vcodec[32], acodec[32];
} media_t;

static uint gcd(uint a, uint b) { return b ? gcd(b, a % b) : a; }

/* Reads the file's duration, streams, sizes and bit rates with ffprobe. */
static int probe(media_t *m, const void *name)
{
    free(m->path);
    memset(m, 0, sizeof *m);
    m->path = mono_bytes(name);
    char *argv[] = {"ffprobe", "-v", "error", "-show_entries",
                    "format=duration,bit_rate:stream=codec_type,codec_name,width,height,"
                    "display_aspect_ratio,avg_frame_rate,bit_rate",
                    m->path, NULL};
    int fd;
    pid_t pid = spawn(argv, &fd);
    if (pid < 0)
        return 0;
    FILE *in = fdopen(fd, "r");
    char line[512], type[16] = "", codec[32] = "";
    uint width = 0, height = 0, ar_x = 0, ar_y = 0, num = 0, den = 0, rate = 0, format_rate = 0;
    double seconds = 0;
    while (fgets(line, sizeof line, in) != NULL) {
        line[strcspn(line, "\r\n")] = 0;
        if (strcmp(line, "[/STREAM]") == 0) {
            if (strcmp(type, "video") == 0 && !m->has_video) {
                m->has_video = 1;
                snprintf(m->vcodec, sizeof m->vcodec, "%s", codec);
                m->width = width, m->height = height, m->bitrate = rate;
                m->fps_num = num, m->fps_den = den;
                if (ar_x == 0 || ar_y == 0) {
                    uint d = gcd(width, height);
                    ar_x = d ? width / d : 0, ar_y = d ? height / d : 0;
                }
                m->ar_x = ar_x, m->ar_y = ar_y;
            } else if (strcmp(type, "audio") == 0 && !m->has_audio) {
                m->has_audio = 1;
                snprintf(m->acodec, sizeof m->acodec, "%s", codec);
            }
            type[0] = codec[0] = 0;
            width = height = ar_x = ar_y = num = den = rate = 0;
        }
        sscanf(line, "codec_type=%15s", type);
        sscanf(line, "codec_name=%31s", codec);
        sscanf(line, "width=%u", &width);
        sscanf(line, "height=%u", &height);
        sscanf(line, "display_aspect_ratio=%u:%u", &ar_x, &ar_y);
        sscanf(line, "avg_frame_rate=%u/%u", &num, &den);
        if (sscanf(line, "bit_rate=%u", &rate) == 1 && strcmp(type, "") == 0)
            format_rate = rate;
        sscanf(line, "duration=%lf", &seconds);
    }
    fclose(in);
    if (wait_exit(pid) != 0)
        return 0;
    m->duration = (ulong)(seconds * 1000 + 0.5);
    if (m->bitrate == 0)
        m->bitrate = format_rate;
    if (m->fps_num == 0 || m->fps_den == 0)
        m->fps_num = 25, m->fps_den = 1;
    return 1;
}

/* One frame at time ms, scaled to width x height (0 = the source's), as B,G,R,A bytes. */
static unsigned char *grab_frame(const media_t *m, ulong ms, int fast, uint width, uint height)
{
    if (m->path == NULL || !m->has_video)
        return NULL;
    ulong frame = 1000ULL * m->fps_den / m->fps_num;
    if (ms + frame > m->duration) /* the last frame starts one frame before the end */
        ms = m->duration > frame ? m->duration - frame : 0;
    width = width ? width : m->width;
    height = height ? height : m->height;
    char at[32], scale[64];
    snprintf(at, sizeof at, "%.3f", ms / 1000.0);
    snprintf(scale, sizeof scale, "scale=%u:%u", width, height);
    char *argv[] = {"ffmpeg", "-nostdin", "-v", "error", fast ? "-noaccurate_seek" : "-accurate_seek",
                    "-ss", at, "-i", m->path, "-frames:v", "1", "-vf", scale, "-pix_fmt", "bgra",
                    "-f", "rawvideo", "pipe:1", NULL};
    size_t size = (size_t)width * height * 4, got = 0;
    unsigned char *image = malloc(size);
    int fd;
    pid_t pid = spawn(argv, &fd);
    if (pid < 0) {
        free(image);
        return NULL;
    }
    ssize_t n;
    while (got < size && (n = read(fd, image + got, size - got)) > 0)
        got += (size_t)n;
    close(fd);
    if (wait_exit(pid) != 0 || got < size) {
        free(image);
        return NULL;
    }
    return image;
}

/* ---- Player ---- */

typedef struct {
    media_t m;
    int opened, state; /* state: 0 stopped, 1 playing, 2 paused */
    ulong position;
    double since;
    uint speed, pad, color, max_rate, original_max_rate, rate_num, rate_den, volume;
    void *view;
} player_t;

static double now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000.0 + t.tv_nsec / 1e6;
}

static ulong play_time(player_t *p)
{
    if (p->state != 1)
        return p->position;
    ulong t = p->position + (ulong)((now_ms() - p->since) * p->speed / 100);
    return t < p->m.duration ? t : p->m.duration;
}

static int completed(player_t *p) { return p->opened && play_time(p) >= p->m.duration; }

static void set_position(player_t *p, ulong t)
{
    p->position = t < p->m.duration ? t : p->m.duration;
    p->since = now_ms();
}

void *Player_Create(uint flag)
{
    player_t *p = calloc(1, sizeof *p);
    p->speed = 100;
    p->volume = 100;
    return p;
}

void Player_Release(player_t *p)
{
    free(p->m.path);
    free(p);
}

uint Player_Open(player_t *p, const void *name)
{
    p->state = 0;
    p->position = 0;
    return p->opened = probe(&p->m, name);
}

uint Player_Close(player_t *p)
{
    p->opened = p->state = 0;
    return 1;
}

uint Player_Play(player_t *p)
{
    if (!p->opened)
        return 0;
    set_position(p, completed(p) ? 0 : play_time(p));
    p->state = 1;
    return 1;
}

uint Player_Pause(player_t *p)
{
    p->position = play_time(p);
    p->state = 2;
    return p->opened;
}

uint Player_Stop(player_t *p)
{
    p->position = 0;
    p->state = 0;
    return p->opened;
}

uint Player_IsRunning(player_t *p) { return p->state == 1 && !completed(p); }
uint Player_IsPaused(player_t *p) { return p->state == 2; }
uint Player_IsStopped(player_t *p) { return p->state == 0; }
uint Player_IsCompleted(player_t *p) { return completed(p); }
uint Player_CanSeek(player_t *p) { return p->opened; }
ulong Player_GetDuration(player_t *p) { return p->m.duration; }
ulong Player_GetPlayTime(player_t *p) { return play_time(p); }

uint Player_Seek(player_t *p, ulong time)
{
    if (!p->opened)
        return 0;
    set_position(p, time);
    return 1;
}

uint Player_FastSeek(player_t *p, ulong time) { return Player_Seek(p, time); }

uint Player_FrameStep(player_t *p, int count)
{
    if (!p->opened || p->state == 1 || !p->m.has_video)
        return 0;
    long long t = (long long)p->position + (long long)count * 1000 * p->m.fps_den / p->m.fps_num;
    set_position(p, t < 0 ? 0 : (ulong)t);
    return 1;
}

uint Player_ChangeSpeed(player_t *p, uint speed)
{
    if (p->state != 1 || speed == 0)
        return 0;
    set_position(p, play_time(p));
    p->speed = speed;
    return 1;
}

uint Player_HasVideo(player_t *p) { return p->m.has_video; }
uint Player_HasAudio(player_t *p) { return p->m.has_audio; }
uint Player_GetVideoWidth(player_t *p) { return p->m.width; }
uint Player_GetVideoHeight(player_t *p) { return p->m.height; }
uint Player_GetVideoAspectRatioX(player_t *p) { return p->m.ar_x; }
uint Player_GetVideoAspectRatioY(player_t *p) { return p->m.ar_y; }

void *Player_CaptureVideoImage(player_t *p, uint width, uint height)
{
    return p->opened ? grab_frame(&p->m, play_time(p), 0, width, height) : NULL;
}

uint Player_FreeVideoImage(player_t *p, void *image)
{
    free(image);
    return 1;
}

uint Player_SetAudioVolume(player_t *p, uint volume) { p->volume = volume; return 1; }
uint Player_SetVideoView(player_t *p, void *view) { p->view = view; return 1; }
uint Player_UpdateVideoFrame(player_t *p) { return p->opened; }
uint Player_ShowVideoFrame(player_t *p) { return p->opened; }
uint Player_SetVideoPadAndColor(player_t *p, uint enable, uint color) { p->pad = enable; p->color = color; return 1; }
uint Player_SetVideoMaxShowRate(player_t *p, uint fps) { p->max_rate = fps; return 1; }
uint Player_SetOrignalVideoMaxShowRate(player_t *p, uint fps) { p->original_max_rate = fps; return 1; }
uint Player_SetVideoFrameRate(player_t *p, uint num, uint den) { p->rate_num = num; p->rate_den = den; return 1; }

/* ---- Config ---- */

typedef struct {
    uint video_format, audio_format, width, height, video_bitrate, profile, rate_flag, frame_rate,
        channels, sample_rate, audio_bitrate, audio_index, volume, quality;
} config_t;

void *Config_Create(void) { return calloc(1, sizeof(config_t)); }
void Config_Release(config_t *c) { free(c); }

#define CONFIG_SETTER(name, field) \
    uint name(config_t *c, uint value) { c->field = value; return 1; }
CONFIG_SETTER(Config_SetVideoFormat, video_format)
CONFIG_SETTER(Config_SetAudioFormat, audio_format)
CONFIG_SETTER(Config_SetVideoBitRate, video_bitrate)
CONFIG_SETTER(Config_SetVideoProfile, profile)
CONFIG_SETTER(Config_SetVideoFrameRateFlag, rate_flag)
CONFIG_SETTER(Config_SetVideoFrameRate, frame_rate)
CONFIG_SETTER(Config_SetAudioChannels, channels)
CONFIG_SETTER(Config_SetAudioSampleRate, sample_rate)
CONFIG_SETTER(Config_SetAudioBitRate, audio_bitrate)
CONFIG_SETTER(Config_SetAudioIndex, audio_index)
CONFIG_SETTER(Config_SetAudioVolume, volume)
CONFIG_SETTER(Config_SetVideoQuality, quality)

uint Config_SetVideoSize(config_t *c, uint width, uint height)
{
    c->width = width;
    c->height = height;
    return 1;
}

/* ---- Converter ---- */

#define CFLAG_VIDEO 0x1
#define CFLAG_AUDIO 0x2

typedef struct {
    uint flag;
    char *in, *out, *format;
    config_t *config;
    ulong start, length;
    pid_t pid;
    int fd, started;
    pthread_t thread;
    volatile int done;
    volatile unsigned long long time;
} converter_t;

void *Converter_Create(uint flag)
{
    converter_t *c = calloc(1, sizeof *c);
    c->flag = flag;
    return c;
}

uint Converter_Open(converter_t *c, const void *in, const void *out, const void *format,
                    config_t *config)
{
    c->in = mono_bytes(in);
    c->out = mono_bytes(out);
    c->format = mono_bytes(format);
    c->config = config;
    return access(c->in, R_OK) == 0;
}

uint Converter_SetSplitTime(converter_t *c, ulong start, ulong length)
{
    c->start = start;
    c->length = length;
    return 1;
}

static void *convert(void *arg)
{
    converter_t *c = arg;
    read_progress(c->fd, &c->time);
    wait_exit(c->pid);
    c->done = 1;
    return NULL;
}

#define ARG(...) (snprintf(text[n], sizeof text[n], __VA_ARGS__), argv[n] = text[n], n++)
#define OPTION(name, ...) (argv[n++] = name, ARG(__VA_ARGS__))

uint Converter_Start(converter_t *c)
{
    if (c->started) {
        if (c->pid > 0 && !c->done)
            kill(c->pid, SIGCONT);
        return 1;
    }
    char text[40][64], *argv[48];
    int n = 0;
    config_t none = {0}, *k = c->config != NULL ? c->config : &none;
    const char *vcodec = encoder(k->video_format), *acodec = encoder(k->audio_format);
    argv[n++] = "ffmpeg", argv[n++] = "-nostdin", argv[n++] = "-v", argv[n++] = "error", argv[n++] = "-y";
    OPTION("-ss", "%.3f", c->start / 1000.0);
    if (c->length > 0)
        OPTION("-t", "%.3f", c->length / 1000.0);
    argv[n++] = "-i", argv[n++] = c->in;
    if (!(c->flag & CFLAG_VIDEO))
        argv[n++] = "-vn";
    if (!(c->flag & CFLAG_AUDIO))
        argv[n++] = "-an";
    if (vcodec != NULL)
        OPTION("-c:v", "%s", vcodec);
    if (acodec != NULL)
        OPTION("-c:a", "%s", acodec);
    if (k->width > 0 && k->height > 0)
        OPTION("-s", "%ux%u", k->width, k->height);
    if (k->video_bitrate > 0)
        OPTION("-b:v", "%u", k->video_bitrate);
    if (k->frame_rate > 0)
        OPTION("-vf", "fps=%u", k->frame_rate);
    if (k->audio_bitrate > 0)
        OPTION("-b:a", "%u", k->audio_bitrate);
    if (k->channels > 0)
        OPTION("-ac", "%u", k->channels);
    if (k->sample_rate > 0)
        OPTION("-ar", "%u", k->sample_rate);
    if (k->volume > 0)
        OPTION("-af", "volume=%.2f", k->volume / 100.0);
    argv[n++] = "-progress", argv[n++] = "pipe:1", argv[n++] = c->out, argv[n] = NULL;
    c->pid = spawn(argv, &c->fd);
    if (c->pid < 0)
        return 0;
    c->started = 1;
    pthread_create(&c->thread, NULL, convert, c);
    return 1;
}

uint Converter_Pause(converter_t *c)
{
    return c->started && !c->done && kill(c->pid, SIGSTOP) == 0;
}

uint Converter_IsCompleted(converter_t *c) { return c->done; }
ulong Converter_GetConvertTime(converter_t *c) { return (ulong)c->time; }

uint Converter_Close(converter_t *c)
{
    if (c->started) {
        if (!c->done)
            kill(c->pid, SIGKILL);
        pthread_join(c->thread, NULL);
        c->started = 0;
    }
    return 1;
}

void Converter_Release(converter_t *c)
{
    Converter_Close(c);
    free(c->in);
    free(c->out);
    free(c->format);
    free(c);
}

/* ---- Info ---- */

void *Info_Create(uint flag) { return calloc(1, sizeof(media_t)); }

void Info_Release(media_t *m)
{
    free(m->path);
    free(m);
}

uint Info_Open(media_t *m, const void *name) { return probe(m, name); }

void *Info_GetVideoImage(media_t *m, ulong time, ulong fast, ulong width, ulong height)
{
    return grab_frame(m, time, fast != 0, (uint)width, (uint)height);
}

uint Info_FreeVideoImage(media_t *m, void *image)
{
    free(image);
    return 1;
}

uint Info_GetVideoFormat(media_t *m) { return codec_code(m->vcodec); }
uint Info_GetAudioFormat(media_t *m) { return codec_code(m->acodec); }
uint Info_GetVideoBitRate(media_t *m) { return m->bitrate; }
