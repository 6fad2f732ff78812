/*
 * Stand-in for the maker's download module (NetDownload.dll, DLLCNWHDL_* functions) that
 * Elp.DL.DownloadLibrary calls. DLLCNWHDL_StartDownload fetches the URL with libcurl on a thread of
 * its own (libcurl honours http_proxy), writes the body to the save path only when the server
 * answers 200, and reports the end state through the callback: success, proxy error (proxy not
 * found, or 407), cancelled, or failed.
 */
#include <stdio.h>
#include <string.h>
#include <pthread.h>
#include <curl/curl.h>
#include "wstr.h"

enum { ST_PROCESSING, ST_SUCCESS, ST_ERR_PROXY, ST_ERR_FAILED, ST_CANCELED };
enum { EC_SUCCESS, EC_INVALID_PARAMETER, EC_FAILED };

typedef struct { int downloadState; } state_info;
typedef void (*state_cb)(state_info);

typedef struct {
    pthread_t thread;
    int started;
    volatile int cancel;
    char *agent, *url, *path;
    state_cb cb;
} instance;

void *DLLCNWHDL_CreateInstance(void)
{
    static int init;
    if (!init) { curl_global_init(CURL_GLOBAL_DEFAULT); init = 1; }
    return calloc(1, sizeof(instance));
}

static int progress(void *p, curl_off_t a, curl_off_t b, curl_off_t c, curl_off_t d)
{
    return ((instance *)p)->cancel;
}

static void *run(void *arg)
{
    instance *in = arg;
    char part[4200];
    snprintf(part, sizeof part, "%s.part", in->path);
    FILE *f = fopen(part, "wb");
    state_info st = { ST_ERR_FAILED };
    if (f) {
        CURL *c = curl_easy_init();
        long code = 0;
        curl_easy_setopt(c, CURLOPT_URL, in->url);
        curl_easy_setopt(c, CURLOPT_USERAGENT, in->agent);
        curl_easy_setopt(c, CURLOPT_WRITEDATA, f);
        curl_easy_setopt(c, CURLOPT_NOPROGRESS, 0L);
        curl_easy_setopt(c, CURLOPT_XFERINFOFUNCTION, progress);
        curl_easy_setopt(c, CURLOPT_XFERINFODATA, in);
        curl_easy_setopt(c, CURLOPT_FOLLOWLOCATION, 1L);
        CURLcode r = curl_easy_perform(c);
        curl_easy_getinfo(c, CURLINFO_RESPONSE_CODE, &code);
        curl_easy_cleanup(c);
        fclose(f);
        if (r == CURLE_OK && code == 200 && rename(part, in->path) == 0) st.downloadState = ST_SUCCESS;
        else if (r == CURLE_ABORTED_BY_CALLBACK) st.downloadState = ST_CANCELED;
        else if (r == CURLE_COULDNT_RESOLVE_PROXY || code == 407) st.downloadState = ST_ERR_PROXY;
        if (st.downloadState != ST_SUCCESS) remove(part);
    }
    if (in->cb) in->cb(st);
    return NULL;
}

int DLLCNWHDL_StartDownload(instance *in, void *proxy, const uint16_t *app, const uint16_t *url, const uint16_t *path, state_cb cb)
{
    if (!in || !url || !path || in->started) return EC_INVALID_PARAMETER;
    in->agent = wstr_to_utf8(app, 0);
    in->url = wstr_to_utf8(url, 0);
    in->path = wstr_to_utf8(path, 1);
    in->cb = cb;
    if (pthread_create(&in->thread, NULL, run, in) != 0) return EC_FAILED;
    in->started = 1;
    return EC_SUCCESS;
}

int DLLCNWHDL_CancelDownload(instance *in)
{
    if (!in) return EC_INVALID_PARAMETER;
    in->cancel = 1;
    return EC_SUCCESS;
}

void DLLCNWHDL_DestroyInstance(instance *in)
{
    if (!in) return;
    if (in->started) { in->cancel = 1; pthread_join(in->thread, NULL); }
    free(in->agent); free(in->url); free(in->path);
    free(in);
}
