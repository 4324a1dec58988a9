/* Helpers shared by the engine stand-ins (MediaCore.dll, ffmpeg_cmd_ext.dll). */
#ifndef STUBS_PROC_H
#define STUBS_PROC_H
#include <stddef.h>
#include <sys/types.h>

/* A byte[] argument as Mono's calli hands it on 64-bit: the array object itself, its length a
 * uint32 at byte offset 24 and its bytes from offset 32, with no terminating zero. Returns a
 * zero-terminated copy to free. */
char *mono_bytes(const void *array);
/* Starts argv[0] from PATH with stdin and stderr on /dev/null; its stdout goes to *out when out
 * is given, else to /dev/null. Returns the pid, or -1. */
pid_t spawn(char *const argv[], int *out);
/* Waits for pid; its exit status, or -1 when it did not exit by itself. */
int wait_exit(pid_t pid);
/* Reads ffmpeg's -progress lines from fd until it closes, keeping the output time in *ms. */
void read_progress(int fd, volatile unsigned long long *ms);
/* "12.5" or "hh:mm:ss.xxx" in seconds. */
double parse_seconds(const char *text);
#endif
