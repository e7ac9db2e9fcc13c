/* Stand-in for the native acoustic engine ACE.dll, which is not part of this repository.
 * AceProcessor/AceProcessor.csproj builds it with gcc into libACE.dll.so, the name that .NET
 * probes for [DllImport("ACE.dll")] on Linux. It exports the five functions of AceDllImport.cs,
 * keeps the registered callbacks and answers each request, in order, on one worker thread through
 * the response callback: the request's id and operation type, status 0 (SUCCESS), 4 (CANCEL) once
 * cancelled, -1 (FAILURE) when it cannot read the request. The body has the shape that the
 * project's handler for that operation type parses, worked out from the request: free-field level
 * 100 dB + input gain - 20 log10(r) and delay r / 343 m/s from each array, a fan triangulation of
 * each plane, and Wavefront OBJ text for venue import and export. */
#include <ctype.h>
#include <math.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void (*resp_fn)(const char *data, const char *id, const char *op, const char *msg, int status);
static resp_fn on_resp;
static void (*on_log)(const char *msg, int type);
static void (*on_progress)(int progress);

typedef struct job { char *msg, *id, *op; int cancel; struct job *next; } job;
static job *head, *tail;
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static pthread_once_t once = PTHREAD_ONCE_INIT;

/* Reading JSON: pointers into the request text. */
static const char *ws(const char *p) { while (p && isspace((unsigned char)*p)) p++; return p; }

static const char *skip(const char *p) /* past one value */
{
    int d = 0;
    p = ws(p);
    do {
        if (*p == '"') { for (p++; *p && *p != '"'; p++) if (*p == '\\' && p[1]) p++; }
        else if (*p == '{' || *p == '[') d++;
        else if (*p == '}' || *p == ']') d--;
        else if (!d) { while (*p && !strchr(",}] \t\r\n", *p)) p++; return p; }
        if (*p) p++;
    } while (d > 0 && *p);
    return p;
}

static const char *get(const char *v, const char *k) /* value of key k in object v */
{
    size_t n = strlen(k);
    if (!v || *(v = ws(v)) != '{') return NULL;
    for (v = ws(v + 1); *v == '"';) {
        const char *key = v + 1;
        v = ws(ws(skip(v)) + 1);
        if (!strncmp(key, k, n) && key[n] == '"') return v;
        v = ws(skip(v));
        if (*v == ',') v = ws(v + 1);
    }
    return NULL;
}

static const char *first(const char *a) { a = ws(a); return a && *a == '[' && *ws(a + 1) != ']' ? ws(a + 1) : NULL; }
static const char *next(const char *e) { e = ws(skip(e)); return *e == ',' ? ws(e + 1) : NULL; }
#define EACH(e, a) for (const char *e = first(a); e; e = next(e))
static double num(const char *v) { return v ? strtod(v, NULL) : 0; }
static double nth(const char *a, int i) { const char *e = first(a); while (e && i--) e = next(e); return num(e); }

/* Writing: a growing text buffer. */
#include "../buf.h"
static void raw(buf *b, const char *v) { if (v) put(b, "%.*s", (int)(skip(v) - ws(v)), ws(v)); else put(b, "null"); }

static void fan(buf *b, const char *ids) /* triangles (0,i,i+1) over a polygon's corners */
{
    long long c[3] = {0};
    int i = 0;
    put(b, "[");
    EACH(e, ids) {
        c[i < 2 ? i : 2] = strtoll(e, NULL, 10);
        if (i++ >= 2) { put(b, "%s%lld,%lld,%lld", i > 3 ? "," : "", c[0], c[1], c[2]); c[1] = c[2]; }
    }
    put(b, "]");
}

/* Acoustics: distance from an array's position, free-field level, sum over all arrays. */
static double dist(const char *array, const double *x, double *d)
{
    const char *in = get(array, "AceInput");
    double t[3];
    if (!d) d = t;
    d[0] = x[0] - num(get(in, "PosX")), d[1] = x[1] - num(get(in, "PosY")), d[2] = x[2] - num(get(in, "PosZ"));
    return sqrt(d[0] * d[0] + d[1] * d[1] + d[2] * d[2]);
}
static double ff(const char *array, double r) { return 100 + num(get(get(array, "AceInput"), "InputGain")) - 20 * log10(fmax(r, 1)); }
static double level(const char *arrays, const double *x, double *delay)
{
    double e = 0, r, rmin = 0;
    EACH(a, arrays) {
        r = dist(a, x, NULL);
        e += pow(10, ff(a, r) / 10);
        rmin = a != first(arrays) && rmin < r ? rmin : r;
    }
    *delay = rmin / 343e-3;
    return e > 0 ? 10 * log10(e) : 0;
}
#define XYZ(c) { nth(c, 0), nth(c, 1), nth(c, 2) }

static void arrays_out(buf *b, const char *arrays, int one) /* NewLoadArraysAceOutput */
{
    int k = 0;
    put(b, one ? "" : "[");
    EACH(a, arrays) {
        const char *in = get(a, "AceInput");
        int u = 0;
        if (k++) { if (one) break; put(b, ","); }
        put(b, "{\"id\":");
        raw(b, get(a, "id"));
        put(b, ",\"MeanPosX\":%.10g,\"MeanPosy\":%.10g,\"MeanPosZ\":%.10g,\"units_ace\":[", num(get(in, "PosX")), num(get(in, "PosY")), num(get(in, "PosZ")));
        EACH(unit, get(in, "units_Rel")) { put(b, u++ ? ",{\"id\":" : "{\"id\":"); raw(b, get(unit, "id")); put(b, ",\"HeadroomValues\":{}}"); }
        put(b, "]}");
    }
    put(b, one ? (k ? "" : "null") : "]");
}

static int import_obj(buf *b, const char *data) /* OBJ file text -> GCF planes and vertices */
{
    const char *s = get(data, "fileContent");
    char *t, *o, *line, *save;
    double *v = NULL;
    int nv = 0, np = 0;
    buf planes = {0};
    if (!s || *s != '"') return -1;
    t = o = malloc(strlen(s) + 1);
    for (s++; *s && *s != '"'; s++) {
        if (*s != '\\') { *o++ = *s; continue; }
        s++;
        *o++ = *s == 'n' ? '\n' : *s == 'r' ? '\r' : *s == 't' ? '\t' : *s == 'u' ? (s += 4, ' ') : *s;
    }
    *o = 0;
    for (line = strtok_r(t, "\n", &save); line; line = strtok_r(NULL, "\n", &save)) {
        if (!strncmp(line, "v ", 2)) {
            v = realloc(v, 3 * (nv + 1) * sizeof *v);
            v[3 * nv] = v[3 * nv + 1] = v[3 * nv + 2] = 0;
            sscanf(line + 2, "%lf %lf %lf", &v[3 * nv], &v[3 * nv + 1], &v[3 * nv + 2]);
            nv++;
        } else if (!strncmp(line, "f ", 2)) {
            buf ids = {0}, corners = {0};
            double n[3] = {0}, *c0 = NULL, *c, *p = NULL, l;
            put(&ids, "[");
            for (char *e = line + 1; *(e = (char *)ws(e));) {
                long i = strtol(e, &e, 10);
                while (*e && !isspace((unsigned char)*e)) e++;
                i = i < 0 ? nv + i + 1 : i;
                if (i < 1 || i > nv) continue;
                c = v + 3 * (i - 1);
                put(&ids, "%s%ld", ids.n > 1 ? "," : "", i);
                put(&corners, "%s[%.10g,%.10g,%.10g]", corners.n ? "," : "", c[0], c[1], c[2]);
                if (p) for (int k = 0; k < 3; k++) n[k] += (p[(k + 1) % 3] - c[(k + 1) % 3]) * (p[(k + 2) % 3] + c[(k + 2) % 3]);
                if (!c0) c0 = c;
                p = c;
            }
            put(&ids, "]");
            if (p) for (int k = 0; k < 3; k++) n[k] += (p[(k + 1) % 3] - c0[(k + 1) % 3]) * (p[(k + 2) % 3] + c0[(k + 2) % 3]);
            l = fmax(sqrt(n[0] * n[0] + n[1] * n[1] + n[2] * n[2]), 1e-12);
            np++;
            put(&planes, "%s{\"id\":\"%d\",\"normal\":[%.10g,%.10g,%.10g],\"corner_ids\":%s,\"triangulated_corner_ids\":", np > 1 ? "," : "", np, n[0] / l, n[1] / l, n[2] / l, ids.s);
            fan(&planes, ids.s);
            put(&planes, ",\"corners\":[%s]}", corners.s ? corners.s : "");
            free(ids.s);
            free(corners.s);
        }
    }
    put(b, "{\"planes\":[%s],\"vertices\":[", planes.s ? planes.s : "");
    for (int i = 0; i < nv; i++) put(b, "%s{\"id\":\"%d\",\"xyz\":[%.10g,%.10g,%.10g]}", i ? "," : "", i + 1, v[3 * i], v[3 * i + 1], v[3 * i + 2]);
    put(b, "]}");
    free(planes.s);
    free(v);
    free(t);
    return 0;
}

static void validate(buf *b, const char *data) /* the GCF back, each plane with a fan triangulation */
{
    const char *p = ws(data), *end = skip(data), *corners = NULL, *q, *e;
    while (p < end) {
        if (*p != '"') {
            q = strchr(p, '"');
            q = q && q < end ? q : end;
            put(b, "%.*s", (int)(q - p), p);
            p = q;
            continue;
        }
        e = skip(p);
        if (*ws(e) == ':' && e - p == 12 && !strncmp(p, "\"corner_ids\"", 12)) corners = ws(ws(e) + 1);
        if (*ws(e) == ':' && e - p == 25 && !strncmp(p, "\"triangulated_corner_ids\"", 25)) {
            put(b, "\"triangulated_corner_ids\":");
            fan(b, corners);
            p = skip(ws(ws(e) + 1));
            continue;
        }
        put(b, "%.*s", (int)(e - p), p);
        p = e;
    }
}

static void export_obj(buf *b, const char *data) /* GCF -> OBJ file text */
{
    long long *ids = NULL;
    int n = 0;
    EACH(v, get(data, "vertices")) {
        const char *id = ws(get(v, "id")), *xyz = get(v, "xyz");
        while (id && *id && !isdigit((unsigned char)*id)) id++;
        ids = realloc(ids, (n + 1) * sizeof *ids);
        ids[n++] = id ? strtoll(id, NULL, 10) : 0;
        put(b, "v %.10g %.10g %.10g\n", nth(xyz, 0), nth(xyz, 1), nth(xyz, 2));
    }
    EACH(p, get(data, "planes")) {
        put(b, "f");
        EACH(c, get(p, "corner_ids")) {
            long long k = strtoll(c, NULL, 10);
            int i = 0;
            while (i < n && ids[i] != k) i++;
            if (i < n) put(b, " %d", i + 1);
        }
        put(b, "\n");
    }
    free(ids);
}

static void direct_spl(buf *b, const char *id, const char *arrays, const char *planes)
{
    double mn = 0, mx = 0, sum = 0, delay, l;
    int n = 0;
    put(b, "{\"DirectSPLAceResponse\":{\"id\":\"%s\",\"meshes\":[", id);
    EACH(p, planes) {
        buf ix = {0};
        int k = 0;
        put(b, p == first(planes) ? "{\"id\":" : ",{\"id\":");
        raw(b, get(p, "id"));
        put(b, ",\"normal\":");
        raw(b, get(p, "normal"));
        put(b, ",\"triangulated_points\":");
        put(&ix, "[");
        EACH(c, get(p, "corners")) { put(&ix, k ? ",%d" : "%d", k); k++; }
        put(&ix, "]");
        fan(b, ix.s);
        free(ix.s);
        put(b, ",\"MapData\":[");
        k = 0;
        EACH(c, get(p, "corners")) {
            double x[3] = XYZ(c);
            l = level(arrays, x, &delay);
            put(b, "%s{\"delay\":%.10g,\"spl\":%.10g,\"xyz\":", k++ ? "," : "", delay, l);
            raw(b, c);
            put(b, "}");
            mn = n && mn < l ? mn : l, mx = n && mx > l ? mx : l, sum += l, n++;
        }
        put(b, "]}");
    }
    put(b, "]},\"NewLoadArraysAceOutput\":");
    arrays_out(b, arrays, 0);
    put(b, ",\"SplStatistics\":{\"min\":%.10g,\"max\":%.10g,\"average\":%.10g,\"dataPoints\":%d}}", mn, mx, n ? sum / n : 0, n);
}

static void quick_spl(buf *b, const char *arrays, const char *planes) /* each array's level at its nearest plane corner */
{
    put(b, "{\"ImpactPoints\":[");
    EACH(a, arrays) {
        double r = 1e30;
        EACH(p, planes) EACH(c, get(p, "corners")) { double x[3] = XYZ(c); r = fmin(r, dist(a, x, NULL)); }
        put(b, a == first(arrays) ? "{\"arrayID\":" : ",{\"arrayID\":");
        raw(b, get(a, "id"));
        put(b, ",\"maxSPL\":%.10g,\"imp_p\":[],\"onaxis_imp_p\":[]}", ff(a, r < 1e30 ? r : 1));
    }
    put(b, "],\"NewLoadArraysAceOutput\":");
    arrays_out(b, arrays, 0);
    put(b, "}");
}

static void delay_optimizer(buf *b, const char *arrays, const char *planes) /* predelays aligning arrival at the planes' centre */
{
    double m[3] = {0}, dmax = 0, dmin = 1e30;
    int k = 0;
    EACH(p, planes) EACH(c, get(p, "corners")) { for (int i = 0; i < 3; i++) m[i] += nth(c, i); k++; }
    for (int i = 0; i < 3; i++) m[i] /= k ? k : 1;
    EACH(a, arrays) { double d = dist(a, m, NULL) / 343e-3; dmax = fmax(dmax, d); dmin = fmin(dmin, d); }
    put(b, "{\"delays\":[");
    EACH(a, arrays) {
        put(b, a == first(arrays) ? "{\"id\":" : ",{\"id\":");
        raw(b, get(a, "id"));
        put(b, ",\"predelay\":%.10g}", dmax - dist(a, m, NULL) / 343e-3);
    }
    put(b, "],\"graph\":{\"iterations\":[0,1],\"DelaySpread\":[%.10g,0]}}", dmin < 1e30 ? dmax - dmin : 0);
}

static void probes(buf *b, const char *arrays, const char *receivers) /* level at each receiver over octave bands */
{
    double delay;
    put(b, "{\"ProbesACEResponse\":{\"F\":[125,250,500,1000,2000,4000,8000],\"FRF\":{");
    EACH(r, receivers) {
        double x[3] = {num(get(r, "ImpX")), num(get(r, "ImpY")), num(get(r, "ImpZ"))}, l = level(arrays, x, &delay);
        put(b, r == first(receivers) ? "" : ",");
        raw(b, get(r, "id"));
        put(b, ":[");
        for (int i = 0; i < 7; i++) put(b, i ? ",%.10g" : "%.10g", l);
        put(b, "]");
    }
    put(b, "}},\"NewLoadArraysAceOutput\":");
    arrays_out(b, arrays, 1);
    put(b, "}");
}

static void rzphi(buf *b, const char *array, const char *corner, double *rz)
{
    double x[3] = XYZ(corner), d[3];
    dist(array, x, d);
    rz[0] = hypot(d[0], d[1]), rz[1] = d[2];
    put(b, "[%.10g,%.10g,%.10g]", rz[0], rz[1], atan2(d[1], d[0]) * 180 / M_PI);
}

static void acoustic_2d(buf *b, const char *arrays, const char *planes) /* each plane as a line first->last corner about the first array */
{
    const char *a = first(arrays);
    put(b, "{\"Acoustic2DAceResponse\":{\"Planes2D\":[");
    EACH(p, planes) {
        const char *c1 = first(get(p, "corners")), *c2 = c1;
        double r1[2], r2[2];
        for (const char *c = c1; c; c = next(c)) c2 = c;
        put(b, p == first(planes) ? "{\"id\":" : ",{\"id\":");
        raw(b, get(p, "id"));
        put(b, ",\"isAudience\":%d,\"p1_xyz\":", (int)num(get(p, "isAudience")));
        raw(b, c1);
        put(b, ",\"p2_xyz\":");
        raw(b, c2);
        put(b, ",\"p1_rZphi\":");
        rzphi(b, a, c1, r1);
        put(b, ",\"p2_rZphi\":");
        rzphi(b, a, c2, r2);
        put(b, ",\"Vec_xyz\":[%.10g,%.10g,%.10g],\"Vec_rZ\":[%.10g,%.10g]}", nth(c2, 0) - nth(c1, 0), nth(c2, 1) - nth(c1, 1), nth(c2, 2) - nth(c1, 2), r2[0] - r1[0], r2[1] - r1[1]);
    }
    put(b, "],\"Planes2DOffAxisPositive\":[],\"Planes2DOffAxisNegative\":[],\"onaxis_imp_p\":[]},\"NewLoadArraysAceOutput\":");
    arrays_out(b, arrays, 1);
    put(b, "}");
}

static void spl_over_distance(buf *b, const char *arrays, const char *data) /* level along each 2D plane, per frequency asked */
{
    const char *in = get(data, "SPL_OD_Inp"), *f = first(get(in, "frequencies")), *a = first(arrays);
    int k = 0;
    put(b, "{\"SplOdAceResponse\":[");
    do {
        put(b, "%s{\"id\":\"%d\",\"Type\":%.10g,\"frequency\":", k ? "," : "", k, num(get(in, "SignalType")));
        if (f) raw(b, f); else put(b, "%.10g", num(get(in, "fmin")));
        put(b, ",\"p2D\":[");
        EACH(p, get(data, "Planes2D")) {
            const char *p1 = get(p, "p1_rZphi"), *p2 = get(p, "p2_rZphi");
            put(b, p == first(get(data, "Planes2D")) ? "{\"id\":" : ",{\"id\":");
            raw(b, get(p, "id"));
            put(b, ",\"r\":[%.10g,%.10g],\"SPL\":[%.10g,%.10g]}", nth(p1, 0), nth(p2, 0),
                ff(a, hypot(nth(p1, 0), nth(p1, 1))), ff(a, hypot(nth(p2, 0), nth(p2, 1))));
        }
        put(b, "]}");
        k++;
    } while (f && (f = next(f)));
    put(b, "],\"SplOdAceResponseOffAxisPositive\":[],\"SplOdAceResponseOffAxisNegative\":[],\"NewLoadArraysAceOutput\":");
    arrays_out(b, arrays, 1);
    put(b, "}");
}

static int answer(buf *b, const char *op, const char *id, const char *data)
{
    const char *arrays = get(data, "Arrays"), *planes = get(data, "Planes");
    if (!data) return -1;
    if (!strcmp(op, "Import")) return import_obj(b, data);
    if (!strcmp(op, "CreateUpdateValidate") || !strcmp(op, "DxfValidate")) validate(b, data);
    else if (!strcmp(op, "ExportPlanes")) export_obj(b, data);
    else if (!strcmp(op, "LoadNewArrays")) { put(b, "{\"NewLoadArraysAceOutput\":"); arrays_out(b, arrays, 0); put(b, "}"); }
    else if (!strcmp(op, "QuickSPL")) quick_spl(b, arrays, planes);
    else if (!strcmp(op, "DirectSPL") || !strcmp(op, "DelaySpread") || !strcmp(op, "Meldavel2dMapping")) direct_spl(b, id, arrays, planes);
    else if (!strcmp(op, "DelayOptimizer")) delay_optimizer(b, arrays, planes);
    else if (!strcmp(op, "MeasurementMode")) probes(b, arrays, get(data, "Receivers"));
    else if (!strcmp(op, "Geom3Dto2D")) acoustic_2d(b, arrays, planes);
    else if (!strcmp(op, "SPLoverDist")) spl_over_distance(b, arrays, data);
    else return -1;
    return 0;
}

static void *worker(void *unused)
{
    for (;;) {
        buf b = {0};
        pthread_mutex_lock(&mu);
        while (!head) pthread_cond_wait(&cv, &mu);
        job *j = head;
        pthread_mutex_unlock(&mu);
        int status = answer(&b, j->op, j->id, get(j->msg, "jsondata"));
        pthread_mutex_lock(&mu);
        status = j->cancel ? 4 : status;
        if (!(head = j->next)) tail = NULL;
        pthread_mutex_unlock(&mu);
        on_resp(status ? "{}" : b.s ? b.s : "", j->id, j->op, status == 4 ? "Cancelled" : status ? "Request not understood" : "", status);
        free(b.s), free(j->msg), free(j->id), free(j->op), free(j);
    }
    return unused;
}
static void start(void) { pthread_t t; pthread_create(&t, NULL, worker, NULL); pthread_detach(t); }

void InitializeOpenMP(int threadCount) { (void)threadCount; }

int RegisterCallbacks(resp_fn response, void (*logger)(const char *, int), void (*progress)(int))
{
    on_resp = response, on_log = logger, on_progress = progress;
    return response != NULL;
}

int ProcessRequest(const char *msg, int msgLength, const char *reqId, int reqIdLength, const char *opType, int opTypeLength)
{
    job *j;
    (void)reqIdLength, (void)opTypeLength;
    if (!on_resp || !msg || !reqId || !opType) return 0;
    j = calloc(1, sizeof *j);
    j->msg = malloc(msgLength + 1);
    memcpy(j->msg, msg, msgLength);
    j->msg[msgLength] = 0;
    j->id = strdup(reqId), j->op = strdup(opType);
    pthread_once(&once, start);
    pthread_mutex_lock(&mu);
    if (tail) tail->next = j; else head = j;
    tail = j;
    pthread_cond_signal(&cv);
    pthread_mutex_unlock(&mu);
    return 1;
}

int ClfData(const char *productId, const char *balloons, const char *presets, const char *sensitivity)
{
    return productId && balloons && presets && sensitivity;
}

int CancelRequest(const char *requestId, int length)
{
    (void)length;
    pthread_mutex_lock(&mu);
    for (job *j = head; j; j = j->next) if (!strcmp(j->id, requestId)) j->cancel = 1;
    pthread_mutex_unlock(&mu);
    return 1;
}
