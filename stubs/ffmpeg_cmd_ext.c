/*
 * Stand-in for the native ffmpeg_cmd_ext.dll (video2gif, stopconver, getcurprocess), built as a
 * shared object of that name. The GIF is made by Debian's ffmpeg program.
 */
#include "proc.h"
#include <signal.h>
#include <stdlib.h>

static volatile pid_t running;
static volatile int finished;
static volatile unsigned long long written, length;

/* The six byte[] strings as ffmpeg takes them: start and length in seconds or hh:mm:ss.xxx, size
 * "WxH", rate in frames per second. Returns ffmpeg's exit status when it ends (0 = done). */
int video2gif(const void *video, const void *gif, const void *start, const void *cut_length,
              const void *size, const void *rate)
{
    char *args[6] = {mono_bytes(video), mono_bytes(gif), mono_bytes(start),
                     mono_bytes(cut_length), mono_bytes(size), mono_bytes(rate)};
    char *argv[] = {"ffmpeg", "-nostdin", "-v", "error", "-y", "-ss", args[2], "-t", args[3],
                    "-i", args[0], "-s", args[4], "-r", args[5], "-progress", "pipe:1", args[1],
                    NULL};
    int fd, status = -1;
    finished = 0;
    written = 0;
    length = (unsigned long long)(parse_seconds(args[3]) * 1000);
    pid_t pid = spawn(argv, &fd);
    if (pid > 0) {
        running = pid;
        read_progress(fd, &written);
        status = wait_exit(pid);
        running = 0;
        finished = status == 0;
    }
    for (int i = 0; i < 6; i++)
        free(args[i]);
    return status;
}

int stopconver(void)
{
    pid_t pid = running;
    return pid > 0 && kill(pid, SIGTERM) == 0;
}

/* The percent done so far, 0 to 100. */
int getcurprocess(void)
{
    if (finished)
        return 100;
    if (length == 0)
        return 0;
    unsigned long long percent = written * 100 / length;
    return percent < 99 ? (int)percent : 99;
}
