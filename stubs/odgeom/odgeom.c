/* Stand-in for the CAD library OdGeom that MechEngLib loads with NativeLibrary.Load (ReadDXF.cs,
 * Obj2Dxf.cs); the library is not part of this repository. MechEngLib/MechEngLib.csproj builds it
 * with gcc into libOdGeom.dylib, the file name that the code loads on Linux from the folder of
 * MechEngLib.dll, and copies it there. It exports only the functions that ReadDXF and Obj2Dxf bind.
 * Reader: ASCII DXF. $INSUNITS in the program's unit numbering (ImportUnits; -1 when the file names
 * none), one plane per 3DFACE of the ENTITIES section and one line per LINE and per LWPOLYLINE segment,
 * each with its layer and colour (its own, or its layer's). It refuses whatever is not ASCII DXF (DWG,
 * PDF, SketchUp .skp, binary DXF) with -4, which the callers take as an unreadable input file.
 * Writer: an ASCII DXF (R12) with one block per mesh given (3DFACEs), per set of suspension points
 * (POINTs) and per array (the inserts of its units, with position and angles), and one insert per
 * array in the drawing at its origin, turned by its horizontal angle. DWG output is refused with -1. */
#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#include "../buf.h"
#define GROW(p, n) (p = realloc(p, ((n) + 1) * sizeof *(p)))

/* ---- reader ---- */
typedef struct { double p[4][3]; int n; char *layer; unsigned char rgb[3]; } face;
typedef struct { double p[6]; char *layer; unsigned char rgb[3]; } seg;
static face *F; static seg *S; static int nF, nS;
static struct { char name[256]; int aci; } *L; static int nL;
static char path[4096];

static void aci_rgb(int i, unsigned char *o) /* AutoCAD colour index: 1-9 named, 10-249 hue wheel, 250-255 greys */
{
    static const unsigned char named[10][3] = {{0, 0, 0}, {255, 0, 0}, {255, 255, 0}, {0, 255, 0}, {0, 255, 255},
        {0, 0, 255}, {255, 0, 255}, {255, 255, 255}, {128, 128, 128}, {192, 192, 192}};
    static const double val[10] = {1, 1, .65, .65, .5, .5, .3, .3, .15, .15};
    i = abs(i);
    if (i < 10 || i > 255) { memcpy(o, named[i < 10 ? i : 7], 3); return; }
    if (i >= 250) { o[0] = o[1] = o[2] = (unsigned char)(51 + (i - 250) * 40.8); return; }
    double h = (i / 10 - 1) * 15 / 60.0, v = val[i % 10], s = i % 2 ? .5 : 1;
    for (int k = 0; k < 3; k++) { /* HSV to RGB: channel n = 5, 3, 1 */
        double x = fmod(5 - 2 * k + h, 6);
        o[k] = (unsigned char)(255 * (v - v * s * fmax(0, fmin(fmin(x, 4 - x), 1))) + .5);
    }
}

static void colour(int aci, long tc, const char *layer, unsigned char *o)
{
    if (tc >= 0) { o[0] = tc >> 16 & 255; o[1] = tc >> 8 & 255; o[2] = tc & 255; return; }
    if (aci == 0 || aci == 256) { /* BYBLOCK, BYLAYER */
        aci = 7;
        for (int k = 0; k < nL; k++) if (!strcmp(L[k].name, layer)) aci = L[k].aci;
    }
    aci_rgb(aci, o);
}

static void add_seg(const double *a, const double *b, const char *layer, int aci, long tc)
{
    GROW(S, nS);
    seg *s = &S[nS++];
    memcpy(s->p, a, 3 * sizeof *a); memcpy(s->p + 3, b, 3 * sizeof *b);
    s->layer = strdup(layer);
    colour(aci, tc, layer, s->rgb);
}

static int parse(void) /* reads the file at path; the unit, or -4 when it is not an ASCII DXF */
{
    for (int k = 0; k < nF; k++) free(F[k].layer);
    for (int k = 0; k < nS; k++) free(S[k].layer);
    nF = nS = nL = 0;
    FILE *in = fopen(path, "r");
    if (!in) return -4;
    char c[512], v[512], type[64] = "", sec[64] = "", var[64] = "", layer[256] = "0", name[256] = "";
    double p[4][3] = {{0}}, *pv = NULL, elev = 0;
    int units = -1, first = 1, aci = 256, flags = 0, np = 0, c4 = 0, code;
    long tc = -1;
    for (;;) {
        int more = fgets(c, sizeof c, in) && fgets(v, sizeof v, in);
        code = atoi(c);
        v[strcspn(v, "\r\n")] = 0;
        if (more && code == 999) continue;
        if (first && (!more || code || strcmp(v, "SECTION"))) { fclose(in); return -4; }
        first = 0;
        if (!more || code == 0) { /* the entity read so far is complete */
            if (!strcmp(sec, "TABLES") && !strcmp(type, "LAYER")) {
                GROW(L, nL);
                snprintf(L[nL].name, sizeof L[nL].name, "%s", name);
                L[nL++].aci = aci == 256 ? 7 : aci;
            } else if (!strcmp(sec, "ENTITIES") && !strcmp(type, "3DFACE")) {
                GROW(F, nF);
                face *f = &F[nF++];
                memcpy(f->p, p, sizeof p);
                f->n = c4 && memcmp(p[2], p[3], sizeof p[2]) ? 4 : 3;
                f->layer = strdup(layer);
                colour(aci, tc, layer, f->rgb);
            } else if (!strcmp(sec, "ENTITIES") && !strcmp(type, "LINE")) {
                add_seg(p[0], p[1], layer, aci, tc);
            } else if (!strcmp(sec, "ENTITIES") && !strcmp(type, "LWPOLYLINE")) {
                for (int k = 0; k + 1 < np + (flags & 1 && np > 2); k++) {
                    double a[3] = {pv[2 * k], pv[2 * k + 1], elev}, b[3] = {pv[2 * ((k + 1) % np)], pv[2 * ((k + 1) % np) + 1], elev};
                    add_seg(a, b, layer, aci, tc);
                }
            }
            if (!more) break;
            snprintf(type, sizeof type, "%s", v);
            strcpy(layer, "0"); name[0] = 0;
            memset(p, 0, sizeof p);
            aci = 256; tc = -1; flags = np = c4 = 0; elev = 0;
        }
        else if (code == 2 && !strcmp(type, "SECTION")) snprintf(sec, sizeof sec, "%s", v);
        else if (code == 2) snprintf(name, sizeof name, "%s", v);
        else if (code == 8) snprintf(layer, sizeof layer, "%s", v);
        else if (code == 9) snprintf(var, sizeof var, "%s", v);
        else if (code == 62) aci = atoi(v);
        else if (code == 420) tc = atol(v);
        else if (code == 38) elev = atof(v);
        else if (code == 70 && !strcmp(sec, "HEADER") && !strcmp(var, "$INSUNITS")) units = atoi(v);
        else if (code == 70) flags = atoi(v);
        else if (!strcmp(type, "LWPOLYLINE") && code == 10) { GROW(pv, 2 * np + 1); pv[2 * np++] = atof(v); pv[2 * np - 1] = 0; }
        else if (!strcmp(type, "LWPOLYLINE") && code == 20 && np) pv[2 * np - 1] = atof(v);
        else if (code >= 10 && code <= 33 && code % 10 <= 3) { p[code % 10][code / 10 - 1] = atof(v); c4 |= code % 10 == 3; }
    }
    fclose(in);
    free(pv);
    /* DXF $INSUNITS 1 in, 2 ft, 10 yd, 4 mm, 5 cm, 6 m -> ImportUnits 0..5 */
    switch (units) { case 1: return 0; case 2: return 1; case 10: return 2; case 4: return 3; case 5: return 4; case 6: return 5; }
    return -1;
}

int GetUnits(const char *file, int len, int pdf)
{
    snprintf(path, sizeof path, "%.*s", len, file);
    return pdf ? -4 : parse();
}

int GetGeomObjs(int cancel)
{
    if (cancel) return 0; /* reading runs to its end within this call: nothing is left to stop */
    return parse() < -1 ? -1 : nF + nS;
}

int GetPlanesNumber(void) { return nF; }

void GetPlaneParams(int i, int *ids, int *corners, int *trc, int *loops, int *nlayer, unsigned char *rgb)
{
    *ids = *corners = F[i].n;
    *trc = 3 * (F[i].n - 2);
    *loops = 0;
    *nlayer = (int)strlen(F[i].layer);
    memcpy(rgb, F[i].rgb, 3);
}

void GetPlaneData(int i, int *ids, int *trc, int *loops, char *layer)
{
    static const int tri[6] = {0, 1, 2, 0, 2, 3};
    (void)loops;
    for (int k = 0; k < F[i].n; k++) ids[k] = k;
    memcpy(trc, tri, 3 * (F[i].n - 2) * sizeof *trc);
    memcpy(layer, F[i].layer, strlen(F[i].layer));
}

void GetPlaneCorner(int i, int k, double *xyz) { memcpy(xyz, F[i].p[k], 3 * sizeof *xyz); }

int GetLinesNumber(void) { return nS; }

void GetLineData(int i, double *xyz, unsigned char *rgb, int *nlayer)
{
    memcpy(xyz, S[i].p, sizeof S[i].p);
    memcpy(rgb, S[i].rgb, 3);
    *nlayer = (int)strlen(S[i].layer);
}

void GetLineLayer(int i, char *layer) { memcpy(layer, S[i].layer, strlen(S[i].layer)); }

/* ---- writer ---- */
typedef struct { char name[256]; buf body; int array; } block;
static block *B; static int nB, cur = -1;
static buf model;
static float *V; static int nV;
static int **FV; static int *nFV, nFc;
static float *SP; static int nSP;

void InitDataDLL(void)
{
    for (int k = 0; k < nFc; k++) free(FV[k]);
    nV = nFc = 0;
}

static void reset(void)
{
    for (int k = 0; k < nB; k++) free(B[k].body.s);
    free(model.s);
    memset(&model, 0, sizeof model);
    nB = nSP = 0; cur = -1;
    InitDataDLL();
}

int InitDb(int accessories) { (void)accessories; reset(); return 0; }
void InitODA(void) { reset(); }
void ReleaseODA(void) { reset(); }

void SetVertices(float x, float y, float z) { GROW(V, 3 * nV + 2); V[3 * nV] = x; V[3 * nV + 1] = y; V[3 * nV++ + 2] = z; }

void SetFace(int n, const int *fv)
{
    GROW(FV, nFc); GROW(nFV, nFc);
    FV[nFc] = malloc((n + 1) * sizeof *fv);
    memcpy(FV[nFc], fv, n * sizeof *fv);
    nFV[nFc++] = n;
}

void SetSuspPoint(float x, float y, float z) { GROW(SP, 3 * nSP + 2); SP[3 * nSP] = x; SP[3 * nSP + 1] = y; SP[3 * nSP++ + 2] = z; }
void SetFrameSuspPoint(float x, float y, float z) { SetSuspPoint(x, y, z); }

static block *new_block(const char *name, int len, int array)
{
    GROW(B, nB);
    block *b = &B[nB++];
    memset(b, 0, sizeof *b);
    snprintf(b->name, sizeof b->name, "%.*s", len, name);
    b->array = array;
    return b;
}

int ConvertObj(const char *id, int len, float scale, int layers) /* a block of the mesh given, as 3DFACEs */
{
    (void)scale;
    if (!nFc) return -1;
    for (int f = 0; f < nFc; f++)
        for (int k = 0; k < nFV[f]; k++)
            if (FV[f][k] < 0 || FV[f][k] >= nV) return -1;
    block *b = new_block(id, len, 0);
    for (int f = 0; f < nFc; f++) {
        int n = nFV[f], *v = FV[f];
        for (int t = 1; t + 1 < n; t += n == 4 ? 2 : 1) { /* a triangle or quad as it is, longer polygons as a fan */
            int c[4] = {v[0], v[t], v[t + 1], n == 4 ? v[3] : v[t + 1]};
            put(&b->body, "0\n3DFACE\n8\n%s\n", layers ? b->name : "0");
            for (int k = 0; k < 4; k++)
                put(&b->body, "%d\n%.7g\n%d\n%.7g\n%d\n%.7g\n", 10 + k, V[3 * c[k]], 20 + k, V[3 * c[k] + 1], 30 + k, V[3 * c[k] + 2]);
        }
    }
    return nB - 1;
}

int ConvertObjSP(const char *name, int len, float scale, int layers) /* a block of the suspension points set, as POINTs */
{
    (void)scale;
    block *b = new_block(name, len, 0);
    for (int k = 0; k < nSP; k++)
        put(&b->body, "0\nPOINT\n8\n%s\n10\n%.7g\n20\n%.7g\n30\n%.7g\n", layers ? b->name : "0", SP[3 * k], SP[3 * k + 1], SP[3 * k + 2]);
    nSP = 0;
    return nB - 1;
}

int CreateBlock4Array(const char *name, int len, float scale) { (void)scale; new_block(name, len, 1); cur = nB - 1; return 0; }

static void rot(double m[3][3], int ax, double deg) /* m = m * rotation about axis ax */
{
    double c = cos(deg * M_PI / 180), s = sin(deg * M_PI / 180), t[3][3];
    int i = (ax + 1) % 3, j = (ax + 2) % 3;
    memcpy(t, m, sizeof t);
    for (int r = 0; r < 3; r++) { m[r][i] = t[r][i] * c + t[r][j] * s; m[r][j] = t[r][j] * c - t[r][i] * s; }
}

static void insert(buf *to, const char *name, const char *layer, double m[3][3], double x, double y, double z)
{ /* INSERT in the entity's own coordinate system: extrusion = the turned Z axis (DXF arbitrary axis rule) */
    double n[3] = {m[0][2], m[1][2], m[2][2]}, w[3] = {0, 0, 0}, ax[3], ay[3];
    w[fabs(n[0]) < 1. / 64 && fabs(n[1]) < 1. / 64 ? 1 : 2] = 1;
    for (int k = 0; k < 3; k++) ax[k] = w[(k + 1) % 3] * n[(k + 2) % 3] - w[(k + 2) % 3] * n[(k + 1) % 3];
    double l = sqrt(ax[0] * ax[0] + ax[1] * ax[1] + ax[2] * ax[2]);
    for (int k = 0; k < 3; k++) ax[k] /= l;
    for (int k = 0; k < 3; k++) ay[k] = n[(k + 1) % 3] * ax[(k + 2) % 3] - n[(k + 2) % 3] * ax[(k + 1) % 3];
#define DOT(a, b0, b1, b2) (a[0] * (b0) + a[1] * (b1) + a[2] * (b2))
    put(to, "0\nINSERT\n8\n%s\n2\n%s\n10\n%.7g\n20\n%.7g\n30\n%.7g\n50\n%.7g\n210\n%.7g\n220\n%.7g\n230\n%.7g\n", layer, name,
        DOT(ax, x, y, z), DOT(ay, x, y, z), DOT(n, x, y, z), atan2(DOT(ay, m[0][0], m[1][0], m[2][0]), DOT(ax, m[0][0], m[1][0], m[2][0])) * 180 / M_PI, n[0], n[1], n[2]);
}

int CreateInsert(int blk, double tilt, double roll, double x, double y, double z, int rear, int layers)
{ /* a unit in the current array: tilted about X, rolled about Y, turned about Z when it faces rear */
    if (cur < 0 || blk < 0 || blk >= nB) return -1;
    double m[3][3] = {{1, 0, 0}, {0, 1, 0}, {0, 0, 1}};
    rot(m, 0, tilt); rot(m, 1, roll); rot(m, 2, rear == 1 ? 180 : 0);
    insert(&B[cur].body, B[blk].name, layers ? B[blk].name : "0", m, x, y, z);
    return 0;
}

int CreateInsert_HAngle(double angle, double x, double y, double z)
{ /* the current array in the drawing, turned about Z by its horizontal angle */
    if (cur < 0) return -1;
    double m[3][3] = {{1, 0, 0}, {0, 1, 0}, {0, 0, 1}};
    rot(m, 2, angle);
    insert(&model, B[cur].name, "0", m, x, y, z);
    return 0;
}

int CreateInsert_HAngleSub(int orientation, double angle, double x, double y, double z)
{
    (void)orientation; /* the units' positions already hold the row or column layout */
    return CreateInsert_HAngle(angle, x, y, z);
}

int OutputDB(const char *name, int len, char **error, int *elen, int format, int units)
{
    *error = NULL; *elen = 0;
    if (format != 1) return -1; /* DWG: not written */
    char file[4096];
    snprintf(file, sizeof file, "%.*s", len, name);
    FILE *out = fopen(file, "w");
    if (!out) return -1;
    static const int insunits[6] = {1, 2, 10, 4, 5, 6}; /* ImportUnits 0..5 -> DXF $INSUNITS */
    fprintf(out, "0\nSECTION\n2\nHEADER\n9\n$ACADVER\n1\nAC1009\n9\n$INSUNITS\n70\n%d\n0\nENDSEC\n0\nSECTION\n2\nBLOCKS\n",
            insunits[units >= 0 && units < 6 ? units : 5]);
    for (int pass = 0; pass < 2; pass++) /* units' blocks first, then the arrays that insert them */
        for (int k = 0; k < nB; k++)
            if (B[k].array == pass)
                fprintf(out, "0\nBLOCK\n8\n0\n2\n%s\n70\n0\n10\n0\n20\n0\n30\n0\n3\n%s\n%.*s0\nENDBLK\n8\n0\n", B[k].name, B[k].name,
                        (int)B[k].body.n, B[k].body.s ? B[k].body.s : "");
    fprintf(out, "0\nENDSEC\n0\nSECTION\n2\nENTITIES\n%.*s0\nENDSEC\n0\nEOF\n", (int)model.n, model.s ? model.s : "");
    return fclose(out) ? -1 : 0;
}
