/*
 * Stand-in for the Windows kernel32.dll, for running MediaCoreWapper under Mono on Linux.
 * MediaCoreWapper.dll.config maps the "kernel32.dll" and "kernel32" imports to this library.
 * LoadLibrary, GetProcAddress and FreeLibrary are handed on to dlopen, dlsym and dlclose;
 * LoadLibrary reads '\' as '/', as Windows does.
 */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibrary(const char *name)
{
    char *path = strdup(name);
    for (char *p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    void *module = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    free(path);
    return module;
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}

int FreeLibrary(void *module)
{
    return module != NULL && dlclose(module) == 0;
}
