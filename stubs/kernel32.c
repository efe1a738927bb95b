/*
 * Stand-in for the three Windows kernel32 functions that FilterInternals.TextExtractor imports
 * (GetModuleHandle, LoadLibrary, FreeLibrary), for running the library under Mono on Linux.
 * Mono marshals their CharSet.Auto strings as UTF-8 char*; each call hands on to the dynamic loader.
 * Build: gcc -shared -fPIC -o stubs/libkernel32.so stubs/kernel32.c -ldl
 */
#include <dlfcn.h>
#include <stddef.h>

/* Answers the handle of a library already loaded in the process, else null. */
void *GetModuleHandle(const char *moduleName)
{
    void *handle = dlopen(moduleName, RTLD_LAZY | RTLD_NOLOAD);
    if (handle != NULL)
    {
        /* RTLD_NOLOAD still counts a reference; give it back so only LoadLibrary holds one. */
        dlclose(handle);
    }
    return handle;
}

/* Loads a library and answers its handle, or null when it cannot be loaded. */
void *LoadLibrary(const char *fileName)
{
    return dlopen(fileName, RTLD_LAZY);
}

/* Frees one reference to a loaded library; answers nonzero on success, as Windows does. */
int FreeLibrary(void *module)
{
    return module != NULL && dlclose(module) == 0;
}
