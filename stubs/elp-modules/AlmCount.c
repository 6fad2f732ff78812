/*
 * Stand-in for the maker's usage-count module that Elp.ALM.IJPLMLIBDLL loads from the path in the
 * registry (value ALMModulePath). WriteAppInfo writes the header and the application info it is
 * given to a file of the given name in the module's own folder, replacing an earlier one; 0 on
 * success, -1 on failure.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <string.h>
#include <dlfcn.h>
#include <libgen.h>
#include "wstr.h"

int WriteAppInfo(const uint16_t *fileName, const uint16_t *header, const uint16_t *appInfo)
{
    Dl_info info;
    if (!fileName || !dladdr((void *)WriteAppInfo, &info)) return -1;
    char *self = strdup(info.dli_fname), *name = wstr_to_utf8(fileName, 1);
    char *h = wstr_to_utf8(header, 0), *a = wstr_to_utf8(appInfo, 0), path[4200];
    snprintf(path, sizeof path, "%s/%s", dirname(self), name);
    FILE *f = fopen(path, "w");
    if (f) { fputs(h ? h : "", f); fputs(a ? a : "", f); fclose(f); }
    free(self); free(name); free(h); free(a);
    return f ? 0 : -1;
}
