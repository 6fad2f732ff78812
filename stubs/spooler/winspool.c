/*
 * Stand-in for the Windows print spooler calls (winspool.drv) and the wait call (kernel32.dll)
 * that the launcher 002_FLPStartupApplication makes, for runs under Mono on Linux, where the CUPS
 * scheduler does the spooler's work. FLPStartupApplication.exe.config maps both DLL names to this
 * library on Linux only.
 * A printer is a CUPS queue, its driver name the queue's make-and-model, a new job a new CUPS job.
 * Change notifications are found by asking the scheduler every POLL_MS while a wait runs. A
 * notification that sees the scheduler stopped stays silent from then on, as a spooler
 * registration ends with the spooler; closing a handle that a wait watches ends that wait.
 */
#include <cups/cups.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

typedef uint16_t WORD;
typedef uint32_t DWORD;

#define POLL_MS 100
#define HANDLE_BASE 0x1000
#define INVALID_HANDLE ((void *)(intptr_t)-1)
#define WAIT_FAILED 0xFFFFFFFF
#define WAIT_TIMEOUT 0x102
#define INFINITE 0xFFFFFFFF
#define PRINTER_CHANGE_ADD_PRINTER 0x1
#define PRINTER_CHANGE_SET_PRINTER 0x2
#define PRINTER_CHANGE_DELETE_PRINTER 0x4
#define PRINTER_CHANGE_ADD_JOB 0x100
#define PRINTER_ATTRIBUTE_LOCAL 0x40
#define JOB_NOTIFY_TYPE 1
#define JOB_NOTIFY_FIELD_USER_NAME 3

typedef struct {
    char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    void *pDevMode;
    char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    DWORD Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2;

typedef struct { WORD Type, Reserved0; DWORD Reserved1, Reserved2, Count; WORD *pFields; } PRINTER_NOTIFY_OPTIONS_TYPE;
typedef struct { DWORD Version, Flags, Count; PRINTER_NOTIFY_OPTIONS_TYPE *pTypes; } PRINTER_NOTIFY_OPTIONS;
typedef struct { WORD Type, Field; DWORD Reserved, Id; struct { DWORD cbBuf; void *pBuf; } Data; } PRINTER_NOTIFY_INFO_DATA;
typedef struct { DWORD Version, Flags, Count; PRINTER_NOTIFY_INFO_DATA aData[1]; } PRINTER_NOTIFY_INFO;

enum { H_PRINTER = 1, H_SERVER, H_CHANGE };

typedef struct {
    int kind, open, dead, want_user;
    char *name;             /* queue; NULL for the server */
    DWORD filter, pending;  /* change bits found and not yet read */
    int last_job;           /* highest job id seen */
    char *snapshot;         /* server: one line per queue */
    char user[256];
    PRINTER_NOTIFY_INFO info;
} handle_t;

/* Handles are table indexes plus HANDLE_BASE and are never reused; closed ones stay marked. */
static handle_t **table;
static int count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void *add_handle(handle_t *h)
{
    pthread_mutex_lock(&lock);
    table = realloc(table, (count + 1) * sizeof(*table));
    table[count] = h;
    void *v = (void *)(intptr_t)(HANDLE_BASE + count++);
    pthread_mutex_unlock(&lock);
    return v;
}

static handle_t *get_handle(void *v, int kind)
{
    intptr_t i = (intptr_t)v - HANDLE_BASE;
    handle_t *h = NULL;
    pthread_mutex_lock(&lock);
    if (i >= 0 && i < count && table[i]->open && (!kind || table[i]->kind == kind))
        h = table[i];
    pthread_mutex_unlock(&lock);
    return h;
}

static int close_handle(void *v, int kind)
{
    handle_t *h = get_handle(v, kind);
    if (h) h->open = 0;
    return h != NULL;
}

static http_t *connect_scheduler(void)
{
    return httpConnect2(cupsServer(), ippPort(), NULL, AF_UNSPEC, cupsEncryption(), 1, 1000, NULL);
}

/* Highest job id on a queue and the user of the first job above 'after'; -1 if the scheduler does not answer. */
static int scan_jobs(const char *queue, int after, int *next, char *user, size_t size)
{
    http_t *http = connect_scheduler();
    if (!http) return -1;
    cups_job_t *jobs;
    int n = cupsGetJobs2(http, &jobs, queue, 0, CUPS_WHICHJOBS_ALL), max = after;
    *next = 0;
    for (int i = 0; i < n; i++) {
        if (jobs[i].id > max) max = jobs[i].id;
        if (jobs[i].id > after && (!*next || jobs[i].id < *next)) {
            *next = jobs[i].id;
            strncpy(user, jobs[i].user ? jobs[i].user : "", size - 1);
        }
    }
    cupsFreeJobs(n, jobs);
    httpClose(http);
    return max;
}

/* "name\tmake-and-model\tconfig-time\n" for every queue; NULL if the scheduler does not answer. */
static char *scan_printers(void)
{
    static const char *attrs[] = { "printer-name", "printer-make-and-model", "printer-config-change-time" };
    http_t *http = connect_scheduler();
    if (!http) return NULL;
    ipp_t *request = ippNewRequest(CUPS_GET_PRINTERS);
    ippAddStrings(request, IPP_TAG_OPERATION, IPP_TAG_KEYWORD, "requested-attributes", 3, NULL, attrs);
    ipp_t *response = cupsDoRequest(http, request, "/");
    httpClose(http);
    if (!response) return NULL;
    size_t size = 1, len = 0;
    char *s = calloc(1, 1), line[1024];
    const char *name = NULL, *model = "";
    int time = 0;
    for (ipp_attribute_t *a = ippFirstAttribute(response); ; a = ippNextAttribute(response)) {
        const char *an = a ? ippGetName(a) : NULL;
        if (!a || !an) {    /* end of one printer's group */
            if (name) {
                int n = snprintf(line, sizeof(line), "%s\t%s\t%d\n", name, model, time);
                s = realloc(s, size += n);
                memcpy(s + len, line, n + 1);
                len += n;
            }
            name = NULL; model = ""; time = 0;
            if (!a) break;
        }
        else if (!strcmp(an, "printer-name")) name = ippGetString(a, 0, NULL);
        else if (!strcmp(an, "printer-make-and-model")) model = ippGetString(a, 0, NULL);
        else if (!strcmp(an, "printer-config-change-time")) time = ippGetInteger(a, 0);
    }
    ippDelete(response);
    return s;
}

/* 0 when the queue of 'line' stands unchanged in 'snapshot', SET when it changed, else if_missing. */
static DWORD compare_line(const char *line, const char *snapshot, DWORD if_missing)
{
    size_t name = strcspn(line, "\t"), all = strcspn(line, "\n");
    for (const char *p = snapshot; *p; p += strcspn(p, "\n") + 1) {
        if (strncmp(p, line, name + 1) == 0)
            return strncmp(p, line, all + 1) == 0 ? 0 : PRINTER_CHANGE_SET_PRINTER;
    }
    return if_missing;
}

/* Finds a change for a notification handle; returns non-zero when it is signaled. */
static int poll_change(handle_t *h)
{
    if (h->pending || h->dead) return h->pending != 0;
    if (h->name) {
        int next;
        int max = scan_jobs(h->name, h->last_job, &next, h->user, sizeof(h->user));
        if (max < 0) { h->dead = 1; return 0; }
        if (next) { h->last_job = next; h->pending = PRINTER_CHANGE_ADD_JOB & h->filter; }
    }
    else {
        char *now = scan_printers();
        if (!now) { h->dead = 1; return 0; }
        DWORD bits = 0;
        for (const char *p = now; *p; p += strcspn(p, "\n") + 1)
            bits |= compare_line(p, h->snapshot, PRINTER_CHANGE_ADD_PRINTER);
        for (const char *p = h->snapshot; *p; p += strcspn(p, "\n") + 1)
            bits |= compare_line(p, now, PRINTER_CHANGE_DELETE_PRINTER) & PRINTER_CHANGE_DELETE_PRINTER;
        free(h->snapshot);
        h->snapshot = now;
        h->pending = bits & h->filter;
    }
    return h->pending != 0;
}

int OpenPrinter(const char *name, void **phPrinter, void *pDefault)
{
    handle_t *h = calloc(1, sizeof(*h));
    h->open = 1;
    http_t *http = connect_scheduler();
    if (http && (!name || (name[0] == '\\' && name[1] == '\\' && !strchr(name + 2, '\\'))))
        h->kind = H_SERVER;
    else if (http) {
        cups_dest_t *dest = cupsGetNamedDest(http, name, NULL);
        if (dest) { h->kind = H_PRINTER; h->name = strdup(name); cupsFreeDests(1, dest); }
    }
    if (http) httpClose(http);
    if (!h->kind) { free(h); *phPrinter = NULL; return 0; }
    *phPrinter = add_handle(h);
    return 1;
}

int ClosePrinter(void *hPrinter)
{
    return close_handle(hPrinter, H_PRINTER) || close_handle(hPrinter, H_SERVER);
}

/* Level 2 only: pPrinterName, pDriverName (make-and-model) and PRINTER_ATTRIBUTE_LOCAL. */
int GetPrinter(void *hPrinter, int level, void *pPrinter, int cbBuf, int *pcbNeeded)
{
    handle_t *h = get_handle(hPrinter, H_PRINTER);
    *pcbNeeded = 0;
    if (!h || level != 2) return 0;
    http_t *http = connect_scheduler();
    cups_dest_t *dest = http ? cupsGetNamedDest(http, h->name, NULL) : NULL;
    if (http) httpClose(http);
    if (!dest) return 0;
    const char *model = cupsGetOption("printer-make-and-model", dest->num_options, dest->options);
    const char *type = cupsGetOption("printer-type", dest->num_options, dest->options);
    if (!model) model = "";
    size_t nl = strlen(h->name) + 1, ml = strlen(model) + 1;
    *pcbNeeded = (int)(sizeof(PRINTER_INFO_2) + nl + ml);
    int ok = pPrinter && cbBuf >= *pcbNeeded;
    if (ok) {
        PRINTER_INFO_2 *info = memset(pPrinter, 0, sizeof(PRINTER_INFO_2));
        info->pPrinterName = memcpy((char *)pPrinter + sizeof(PRINTER_INFO_2), h->name, nl);
        info->pDriverName = memcpy(info->pPrinterName + nl, model, ml);
        if (!((type ? atoi(type) : 0) & CUPS_PRINTER_REMOTE)) info->Attributes = PRINTER_ATTRIBUTE_LOCAL;
    }
    cupsFreeDests(1, dest);
    return ok;
}

void *FindFirstPrinterChangeNotification(void *hPrinter, DWORD fdwFilter, DWORD fdwOptions, PRINTER_NOTIFY_OPTIONS *pOptions)
{
    handle_t *p = get_handle(hPrinter, 0);
    if (!p || p->kind == H_CHANGE) return INVALID_HANDLE;
    handle_t *h = calloc(1, sizeof(*h));
    h->kind = H_CHANGE;
    h->open = 1;
    h->filter = fdwFilter;
    for (DWORD i = 0; pOptions && i < pOptions->Count; i++)
        for (DWORD j = 0; pOptions->pTypes[i].Type == JOB_NOTIFY_TYPE && j < pOptions->pTypes[i].Count; j++)
            if (pOptions->pTypes[i].pFields[j] == JOB_NOTIFY_FIELD_USER_NAME) h->want_user = 1;
    int next;
    if (p->name) {
        h->name = strdup(p->name);
        h->last_job = scan_jobs(h->name, 0, &next, h->user, sizeof(h->user));
    }
    else
        h->snapshot = scan_printers();
    if (h->last_job < 0 || (!p->name && !h->snapshot)) { free(h->name); free(h); return INVALID_HANDLE; }
    return add_handle(h);
}

int FindNextPrinterChangeNotification(void *hChange, DWORD *pdwChange, void *pvReserved, PRINTER_NOTIFY_INFO **ppInfo)
{
    handle_t *h = get_handle(hChange, H_CHANGE);
    *pdwChange = 0;
    *ppInfo = NULL;
    if (!h) return 0;
    *pdwChange = h->pending;
    if ((h->pending & PRINTER_CHANGE_ADD_JOB) && h->want_user) {
        memset(&h->info, 0, sizeof(h->info));
        h->info.Version = 2;
        h->info.Count = 1;
        h->info.aData[0].Type = JOB_NOTIFY_TYPE;
        h->info.aData[0].Field = JOB_NOTIFY_FIELD_USER_NAME;
        h->info.aData[0].Id = h->last_job;
        h->info.aData[0].Data.cbBuf = strlen(h->user) + 1;
        h->info.aData[0].Data.pBuf = h->user;
        *ppInfo = &h->info;
    }
    h->pending = 0;
    return 1;
}

int FindClosePrinterChangeNotification(void *hChange)
{
    return close_handle(hChange, H_CHANGE);
}

/* bWaitAll is not supported: returns when any one handle is signaled. */
DWORD WaitForMultipleObjects(DWORD nCount, void **lpHandles, int bWaitAll, DWORD dwMilliseconds)
{
    for (DWORD waited = 0; ; waited += POLL_MS) {
        for (DWORD i = 0; i < nCount; i++) {
            handle_t *h = get_handle(lpHandles[i], H_CHANGE);
            if (!h) return WAIT_FAILED;
            if (poll_change(h)) return i;
        }
        if (dwMilliseconds != INFINITE && waited >= dwMilliseconds) return WAIT_TIMEOUT;
        usleep(POLL_MS * 1000);
    }
}
