/* Stand-in for the Windows loader in kernel32.dll, to which ThinkAPSAddin.dll.config sends the
 * add-in's calls under Mono: LoadLibraryEx, GetProcAddress and FreeLibrary on dlopen, dlsym and dlclose. */
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

void *LoadLibraryEx(const char *name, void *file, unsigned int flags)
{
    char path[4096];

    /* A name without '/' is opened from the current directory, where the add-in's file check found it. */
    if (strchr(name, '/') == NULL && snprintf(path, sizeof path, "./%s", name) < (int)sizeof path)
        name = path;
    return dlopen(name, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}
