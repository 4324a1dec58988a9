/* Helpers shared by the engine stand-ins: Mono byte[] arguments and ffmpeg/ffprobe runs. */
#include "proc.h"
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

char *mono_bytes(const void *array)
{
    uint32_t length = *(const uint32_t *)((const char *)array + 24);
    char *text = malloc(length + 1);
    memcpy(text, (const char *)array + 32, length);
    text[length] = 0;
    return text;
}

pid_t spawn(char *const argv[], int *out)
{
    int fds[2];
    if (out != NULL && pipe(fds) != 0)
        return -1;
    pid_t pid = fork();
    if (pid == 0) {
        int null = open("/dev/null", O_RDWR);
        dup2(null, 0);
        dup2(null, 2);
        dup2(out != NULL ? fds[1] : null, 1);
        if (out != NULL) {
            close(fds[0]);
            close(fds[1]);
        }
        execvp(argv[0], argv);
        _exit(127);
    }
    if (out != NULL) {
        close(fds[1]);
        if (pid < 0)
            close(fds[0]);
        else
            *out = fds[0];
    }
    return pid;
}

int wait_exit(pid_t pid)
{
    int status;
    if (waitpid(pid, &status, 0) != pid || !WIFEXITED(status))
        return -1;
    return WEXITSTATUS(status);
}

void read_progress(int fd, volatile unsigned long long *ms)
{
    FILE *in = fdopen(fd, "r");
    char line[256];
    long long us;
    while (fgets(line, sizeof line, in) != NULL)
        if (sscanf(line, "out_time_us=%lld", &us) == 1 && us >= 0)
            *ms = (unsigned long long)(us / 1000);
    fclose(in);
}

double parse_seconds(const char *text)
{
    double seconds = 0, part;
    const char *p = text;
    for (;;) {
        part = strtod(p, (char **)&p);
        seconds += part;
        if (*p != ':')
            return seconds;
        seconds *= 60;
        p++;
    }
}
