/* Stands in for LoadLibraryW, GetProcAddressW and FreeLibrary of the Windows CE system library
 * coredll.dll (the probe library's ScanningWindow asks whether Aygshell.dll exports
 * SHGetUIMetrics), on dlopen/dlsym/dlclose. The callers' declarations give no CharSet, so Mono
 * passes the names as UTF-8 (the compact framework passed UTF-16). A library "X.dll" is the
 * stand-in lib<X>.so beside this one (where Mono finds it too), else what dlopen finds. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

void *LoadLibraryW(const char *name)
{
    Dl_info self;
    char path[1024], base[256];
    const char *slash;
    size_t len = strlen(name);
    void *lib;
    if (len >= sizeof base)
        return NULL;
    strcpy(base, name);
    if (len > 4 && strcasecmp(base + len - 4, ".dll") == 0)
        base[len - 4] = 0;
    if (dladdr((void *)LoadLibraryW, &self) && self.dli_fname && (slash = strrchr(self.dli_fname, '/'))) {
        snprintf(path, sizeof path, "%.*s/lib%s.so", (int)(slash - self.dli_fname), self.dli_fname, base);
        if ((lib = dlopen(path, RTLD_NOW | RTLD_LOCAL)))
            return lib;
    }
    return dlopen(name, RTLD_NOW | RTLD_LOCAL);
}

void *GetProcAddressW(void *module, const char *procName)
{
    return module ? dlsym(module, procName) : NULL;
}

int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}
