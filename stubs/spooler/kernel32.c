/*
 * Stand-in for the kernel32.dll functions that Elp.Config.NativeMethods declares, for Elp.dll under
 * Mono on Linux, built into the launcher's kernel32/winspool stand-in libwinspool.so: free disk space (statvfs), the user locale's measurement system (LOCALE_IMEASURE
 * only: "0" metric, "1" U.S.), and module loading (dlopen/dlsym/dlclose).
 */
#define _GNU_SOURCE
#include <string.h>
#include <dlfcn.h>
#include <sys/statvfs.h>
#include "../elp-modules/wstr.h"

int GetDiskFreeSpaceExW(const uint16_t *dir, uint64_t *freeBytes, uint64_t *total, uint64_t *totalFree)
{
    struct statvfs s;
    char *d = wstr_to_utf8(dir, 1);
    int ok = statvfs(d && *d ? d : "/", &s) == 0;
    free(d);
    if (!ok) return 0;
    if (freeBytes) *freeBytes = (uint64_t)s.f_bavail * s.f_frsize;
    if (total) *total = (uint64_t)s.f_blocks * s.f_frsize;
    if (totalFree) *totalFree = (uint64_t)s.f_bfree * s.f_frsize;
    return 1;
}

int GetLocaleInfoW(unsigned locale, unsigned type, uint16_t *data, int cch)
{
    /* The user's locale is the first set of LC_ALL, LC_MEASUREMENT, LANG; its territory decides
       (the U.S. system in US, LR and MM, as in the C library's locale data). */
    const char *vars[] = { "LC_ALL", "LC_MEASUREMENT", "LANG" }, *v = NULL, *u;
    if (type != 0x0D) return 0;
    for (int i = 0; i < 3 && !(v && *v); i++) v = getenv(vars[i]);
    int us = v && (u = strchr(v, '_')) && (!strncmp(u + 1, "US", 2) || !strncmp(u + 1, "LR", 2) || !strncmp(u + 1, "MM", 2));
    if (cch == 0) return 2;
    if (cch < 2) return 0;
    data[0] = us ? '1' : '0'; data[1] = 0;
    return 2;
}

void *LoadLibraryW(const uint16_t *name)
{
    char *n = wstr_to_utf8(name, 1);
    void *h = n ? dlopen(n, RTLD_NOW) : NULL;
    free(n);
    return h;
}

void *GetProcAddress(void *module, const char *name) { return module ? dlsym(module, name) : NULL; }
int FreeLibrary(void *module) { return module && dlclose(module) == 0; }
