/*
 * Stand-in for the maker's usage statistics module (AppAnalyze.dll, GAAPI_* functions) that
 * Elp.AP.AppAnalyzeHandler calls. It sends nothing: every call is recorded as one line in
 * AppAnalyze.log in the local storage folder given to GAAPI_IsvmInitialize. A built hit handed to
 * GAAPI_TrackerSend is queued only while the user has agreed and not opted out, and
 * GAAPI_IsvmDispatch records the queued hits as "hit ..." lines. The region is the language and territory
 * of the user's locale (LC_ALL, LC_MESSAGES or LANG, e.g. en_US.UTF-8 gives en-US).
 */
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include "wstr.h"

typedef struct { char text[4096]; } builder_t;

static struct manager {
    char log[4096];
    int optout, agreement, interval;
    char queue[64][4096];
    int queued;
} mgr = { "", 1, 0, 0 };
static int tracker;

static void record(const char *fmt, const char *a, const char *b)
{
    if (!mgr.log[0]) return;
    FILE *f = fopen(mgr.log, "a");
    if (!f) return;
    fprintf(f, fmt, a ? a : "", b ? b : "");
    fputc('\n', f);
    fclose(f);
}

static void mkdirs(char *path)
{
    for (char *p = path + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(path, 0755); *p = '/'; }
    mkdir(path, 0755);
}

void *GAAPI_GetIServiceManager(void) { return &mgr; }

void GAAPI_IsvmInitialize(void *m, const uint16_t *storage, const uint16_t *app, const uint16_t *installer, const uint16_t *version, const uint16_t *reserved)
{
    char *dir = wstr_to_utf8(storage, 1), *a = wstr_to_utf8(app, 0), *v = wstr_to_utf8(version, 0);
    if (dir) { mkdirs(dir); snprintf(mgr.log, sizeof mgr.log, "%s/AppAnalyze.log", dir); }
    record("initialize %s %s", a, v);
    free(dir); free(a); free(v);
}

void *GAAPI_IsvmNewTracker(void *m, const uint16_t *secret, const uint16_t *id, const uint16_t *user, int debug)
{
    char *i = wstr_to_utf8(id, 0);
    record("new_tracker %s%s", i, "");
    free(i);
    return &tracker;
}

void GAAPI_IsvmSetDispatchInterval(void *m, int interval) { mgr.interval = interval; }
int GAAPI_IsvmGetOptOut(void *m) { return mgr.optout; }
int GAAPI_IsvmGetLicenseAgreement(void *m) { return mgr.agreement; }

void GAAPI_IsvmSetOptOutSpecifyTracker(void *m, int optout, const uint16_t *id)
{
    mgr.optout = optout != 0;
    record("optout %s%s", optout ? "on" : "off", "");
}

void GAAPI_IsvmSetLicenseAgreement(void *m, int agreement)
{
    mgr.agreement = agreement != 0;
    record("license_agreement %s%s", agreement ? "on" : "off", "");
}

int GAAPI_IsvmGetRegion(void *m, uint16_t *region)
{
    const char *vars[] = { "LC_ALL", "LC_MESSAGES", "LANG" };
    for (int i = 0; i < 3; i++) {
        const char *v = getenv(vars[i]), *u;
        if (!v || !*v) continue;
        if (!(u = strchr(v, '_')) || u - v > 3 || strlen(u) < 3) return 0;
        int n = 0;
        while (v + n < u) { region[n] = v[n]; n++; }
        region[n++] = '-'; region[n++] = u[1]; region[n++] = u[2]; region[n] = 0;
        return 1;
    }
    return 0;
}

static builder_t *new_builder(void) { return calloc(1, sizeof(builder_t)); }

static void add_param(builder_t *b, const char *key, const char *value)
{
    size_t n = strlen(b->text);
    snprintf(b->text + n, sizeof b->text - n, "%s%s=%s", n ? " " : "", key, value);
}

void *GAAPI_CreateParameterBuilder(void) { return new_builder(); }
void GAAPI_DeleteParameterBuilder(void *b) { free(b); }
void GAAPI_DeleteScreenViewBuilder(void *b) { free(b); }

void *GAAPI_CreateScreenViewBuilder(const uint16_t *name, const uint16_t *cls)
{
    builder_t *b = new_builder();
    char *n = wstr_to_utf8(name, 0);
    add_param(b, "screen_name", n);
    free(n);
    return b;
}

void GAAPI_PbSetParamString(builder_t *b, const uint16_t *key, const uint16_t *value)
{
    char *k = wstr_to_utf8(key, 0), *v = wstr_to_utf8(value, 0);
    if (b && k) add_param(b, k, v ? v : "");
    free(k); free(v);
}

void GAAPI_PbSetParamNumber(builder_t *b, const uint16_t *key, const uint64_t *value)
{
    char *k = wstr_to_utf8(key, 0), v[32];
    snprintf(v, sizeof v, "%lld", (long long)*value);
    if (b && k) add_param(b, k, v);
    free(k);
}

void GAAPI_PbSetParamBoolean(builder_t *b, const uint16_t *key, const int *value)
{
    char *k = wstr_to_utf8(key, 0);
    if (b && k) add_param(b, k, *value ? "true" : "false");
    free(k);
}

/* A node is a copy of the builder's text. */
void *GAAPI_DbBuild(builder_t *b) { return b ? strdup(b->text) : NULL; }

int GAAPI_TrackerSend(void *t, char *node, void *reserved)
{
    int ok = node && !mgr.optout && mgr.agreement && mgr.queued < 64;
    if (ok) strcpy(mgr.queue[mgr.queued++], node);
    record(ok ? "send %s%s" : "send_refused %s%s", node, "");
    free(node);
    return ok;
}

void GAAPI_IsvmSetUserproperties(void *m, char *node)
{
    record(!mgr.optout && mgr.agreement ? "user_properties %s%s" : "user_properties_refused %s%s", node, "");
    free(node);
}

void GAAPI_IsvmDispatch(void *m)
{
    for (int i = 0; i < mgr.queued; i++) record("hit %s%s", mgr.queue[i], "");
    mgr.queued = 0;
}

void GAAPI_IsvmRemoveTracker(void *m, const uint16_t *id) { record("remove_tracker%s%s", "", ""); }
