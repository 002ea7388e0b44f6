/* Stand-in for ATV320Wrapper.dll, the drive's native parameter library (host side, not available).
 * Built by stubs/Stubs.csproj with gcc into libATV320Wrapper.so beside the assemblies; Mono resolves
 * DllImport("ATV320Wrapper.dll") to it. It implements the entry points ATV320Interpreter calls.
 *
 * pam_create_instance(path) reads a text parameter table (format: see ATV320Database.txt). Every
 * answer comes from that table and the writes made to it:
 * - min/max may name another parameter: the bound is that parameter's current value (e.g. LSP max = HSP);
 * - write_value refuses unknown mnemonics and values outside the range / list / mixed values; with
 *   consistency on, bounds naming other parameters are checked and the parameters whose range depends
 *   on the written one are listed as modified; with consistency off those bounds are not checked;
 *   what is written while consistency is off is collected; enable_consistency then pulls every value
 *   back into its range and lists all that changed since it was turned off;
 * - back_to_factory_settings restores the defaults of every parameter but the identification ones
 *   (safety type 5).
 * Values cross as 16-bit words; signed parameters as their two's-complement pattern.
 * Marshalling: strings are ANSI char*, bool (also by ref) is a 4-byte int. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <ctype.h>

#define MAXLAB 64

typedef struct {
    char mnemo[16];
    int type, safety, storage, is_signed, decimals;
    char unit[16];
    int min, max, def, cur;          /* values as ints (signed when is_signed) */
    char min_ref[16], max_ref[16];   /* bound given by another parameter's current value */
    int nlab;
    int lab_val[MAXLAB];
    char *lab_txt[MAXLAB];
} param_t;

typedef struct {
    param_t *p;
    int n, cap;
    int consistency_off;
    char modified[4096];             /* "|" separated mnemonics changed by the last write */
    int16_t list_buf[MAXLAB];
} pam_t;

static param_t *find(pam_t *pam, const char *m)
{
    if (!pam || !m) return NULL;
    for (int i = 0; i < pam->n; i++)
        if (strcmp(pam->p[i].mnemo, m) == 0) return &pam->p[i];
    return NULL;
}

static int to_int(const param_t *p, uint16_t v) { return p->is_signed ? (int)(int16_t)v : (int)v; }

static int bound(pam_t *pam, const char *ref, int value)
{
    param_t *r = ref[0] ? find(pam, ref) : NULL;
    return r ? r->cur : value;
}

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* a number, or the mnemonic of the parameter giving the bound */
static void parse_bound(const char *f, int *value, char *ref)
{
    ref[0] = 0;
    if (isalpha((unsigned char)f[0])) snprintf(ref, 16, "%s", f);
    else *value = atoi(f);
}

static void parse_labels(param_t *p, char *f)
{
    int next = 0;
    for (char *tok = strtok(f, ","); tok && p->nlab < MAXLAB; tok = strtok(NULL, ",")) {
        tok = trim(tok);
        if (!*tok) continue;
        char *eq = strchr(tok, '=');
        int v = next;
        if (eq && (isdigit((unsigned char)tok[0]) || tok[0] == '-')) { *eq = 0; v = atoi(tok); tok = eq + 1; }
        p->lab_val[p->nlab] = v;
        p->lab_txt[p->nlab++] = strdup(tok);
        next = v + 1;
    }
}

static int parse_line(param_t *p, char *line)
{
    char *f[11];
    int k = 0;
    char *s = line;
    memset(p, 0, sizeof *p);
    while (k < 11) {
        f[k++] = s;
        char *sc = strchr(s, ';');
        if (!sc) break;
        *sc = 0;
        s = sc + 1;
    }
    if (k < 10) return 0;
    snprintf(p->mnemo, sizeof p->mnemo, "%s", trim(f[0]));
    p->type = atoi(f[1]); p->safety = atoi(f[2]); p->storage = atoi(f[3]);
    p->is_signed = atoi(f[4]); p->decimals = atoi(f[5]);
    snprintf(p->unit, sizeof p->unit, "%s", trim(f[6]));
    parse_bound(trim(f[7]), &p->min, p->min_ref);
    parse_bound(trim(f[8]), &p->max, p->max_ref);
    p->def = p->cur = atoi(trim(f[9]));
    if (k > 10) parse_labels(p, f[10]);
    return p->mnemo[0] != 0;
}

static int has_label(const param_t *p, int v)
{
    for (int i = 0; i < p->nlab; i++) if (p->lab_val[i] == v) return 1;
    return 0;
}

static void add_modified(pam_t *pam, const char *m)
{
    size_t l = strlen(pam->modified), n = strlen(m);
    for (const char *t = pam->modified; (t = strstr(t, m)) != NULL; t += n)
        if ((t == pam->modified || t[-1] == '|') && (t[n] == '|' || t[n] == 0)) return;   /* listed already */
    if (l + n + 2 < sizeof pam->modified)
        snprintf(pam->modified + l, sizeof pam->modified - l, "%s%s", l ? "|" : "", m);
}

static char *dup_string(const char *s)
{
    char *r = malloc(strlen(s) + 1);
    if (r) strcpy(r, s);
    return r;
}

void *pam_create_instance(const char *path)
{
    char buf[1024];
    if (!path) return NULL;
    snprintf(buf, sizeof buf, "%s", path);
    for (char *c = buf; *c; c++) if (*c == '\\') *c = '/';   /* the caller joins with backslashes */
    FILE *fp = fopen(buf, "r");
    if (!fp) return NULL;
    pam_t *pam = calloc(1, sizeof *pam);
    while (fgets(buf, sizeof buf, fp)) {
        char *l = trim(buf);
        if (!*l || *l == '#') continue;
        if (pam->n == pam->cap) {
            pam->cap = pam->cap ? 2 * pam->cap : 64;
            pam->p = realloc(pam->p, pam->cap * sizeof *pam->p);
        }
        if (parse_line(&pam->p[pam->n], l)) pam->n++;
    }
    fclose(fp);
    return pam;
}

unsigned int pam_destroy_instance(void *h)
{
    pam_t *pam = h;
    if (!pam) return 0;
    for (int i = 0; i < pam->n; i++)
        for (int j = 0; j < pam->p[i].nlab; j++) free(pam->p[i].lab_txt[j]);
    free(pam->p);
    free(pam);
    return 1;
}

int load_device_description(void *h) { pam_t *pam = h; return pam && pam->n > 0; }

static int store(pam_t *pam, const char *m, int v)
{
    param_t *p = find(pam, m);
    if (!p) return 0;
    p->cur = v;
    return 1;
}

void set_NCV_VCAL(void *h, uint16_t ncv, uint16_t vcal, uint16_t spn, uint16_t sfe1, uint16_t sfe2,
                  uint16_t sfe3, uint16_t sfe4, uint16_t pwvu, uint16_t c1ct, const char *product)
{
    pam_t *pam = h;
    static const char *names[9] = { "NCV", "VCAL", "SPN", "SFE1", "SFE2", "SFE3", "SFE4", "PWVU", "C1CT" };
    uint16_t v[9] = { ncv, vcal, spn, sfe1, sfe2, sfe3, sfe4, pwvu, c1ct };
    if (!pam) return;
    for (int i = 0; i < 9; i++) store(pam, names[i], v[i]);
}

int write_value(void *h, uint16_t raw, const char *m)
{
    pam_t *pam = h;
    param_t *p = find(pam, m);
    if (!p) return 0;
    int v = to_int(p, raw);
    int lo = pam->consistency_off ? (p->min_ref[0] ? INT32_MIN : p->min) : bound(pam, p->min_ref, p->min);
    int hi = pam->consistency_off ? (p->max_ref[0] ? INT32_MAX : p->max) : bound(pam, p->max_ref, p->max);
    int ok;
    switch (p->type) {
    case 2: case 5: ok = has_label(p, v); break;             /* list: one of its values */
    case 3: ok = has_label(p, v) || (v >= lo && v <= hi); break;
    default: ok = v >= lo && v <= hi; break;
    }
    if (!ok) return 0;
    p->cur = v;
    if (!pam->consistency_off) pam->modified[0] = 0;
    add_modified(pam, p->mnemo);
    if (!pam->consistency_off)
        for (int i = 0; i < pam->n; i++)
            if (!strcmp(pam->p[i].min_ref, p->mnemo) || !strcmp(pam->p[i].max_ref, p->mnemo))
                add_modified(pam, pam->p[i].mnemo);
    return 1;
}

int read_value(void *h, uint16_t *out, const char *m)
{
    param_t *p = find(h, m);
    if (!p || !out) return 0;
    *out = (uint16_t)p->cur;
    return 1;
}

int back_to_factory_settings(void *h)
{
    pam_t *pam = h;
    if (!pam) return 0;
    if (!pam->consistency_off) pam->modified[0] = 0;
    for (int i = 0; i < pam->n; i++) {
        param_t *p = &pam->p[i];
        if (p->safety != 5 && p->cur != p->def) { p->cur = p->def; add_modified(pam, p->mnemo); }
    }
    return 1;
}

int disable_consistency(void *h)
{
    pam_t *pam = h;
    if (!pam) return 0;
    pam->consistency_off = 1;
    pam->modified[0] = 0;
    return 1;
}

int enable_consistency(void *h)
{
    pam_t *pam = h;
    if (!pam) return 0;
    pam->consistency_off = 0;
    for (int i = 0; i < pam->n; i++) {
        param_t *p = &pam->p[i];
        if (p->type != 1 && p->type != 4) continue;
        int lo = bound(pam, p->min_ref, p->min), hi = bound(pam, p->max_ref, p->max);
        int v = p->cur < lo ? lo : p->cur > hi ? hi : p->cur;
        if (v != p->cur) { p->cur = v; add_modified(pam, p->mnemo); }
    }
    return 1;
}

char *get_all_parameters_mnemos(void *h)
{
    pam_t *pam = h;
    if (!pam) return NULL;
    char *s = malloc(pam->n * 17 + 1);
    s[0] = 0;
    for (int i = 0; i < pam->n; i++) { if (i) strcat(s, "|"); strcat(s, pam->p[i].mnemo); }
    return s;
}

char *get_parameters_modified_during_the_last_writing_of_parameter_value(void *h)
{
    pam_t *pam = h;
    return pam ? dup_string(pam->modified) : NULL;
}

void ReleaseStringMemory(void *h, char *buffer) { (void)h; free(buffer); }

int get_types(void *h, int32_t *type, int32_t *safety, int32_t *storage, const char *m)
{
    param_t *p = find(h, m);
    if (!p) return 0;
    *type = p->type; *safety = p->safety; *storage = p->storage;
    return 1;
}

int is_signed(void *h, int *out, const char *m)
{
    param_t *p = find(h, m);
    if (!p) return 0;
    *out = p->is_signed;
    return 1;
}

int get_range(void *h, uint16_t *min, uint16_t *max, const char *m)
{
    param_t *p = find(h, m);
    if (!p) return 0;
    *min = (uint16_t)bound(h, p->min_ref, p->min);
    *max = (uint16_t)bound(h, p->max_ref, p->max);
    return 1;
}

int get_default_value(void *h, uint16_t *out, const char *m)
{
    param_t *p = find(h, m);
    if (!p) return 0;
    *out = (uint16_t)p->def;
    return 1;
}

void get_unit_mnemonic(void *h, const char *m, const char **result)
{
    param_t *p = find(h, m);
    *result = (p && p->unit[0] && strcmp(p->unit, "-")) ? p->unit : NULL;
}

int get_number_of_decimals(void *h, int *out, const char *m)
{
    param_t *p = find(h, m);
    if (!p) return 0;
    *out = p->decimals;
    return 1;
}

int get_number_of_list_mnemonics(void *h, int *out, const char *m)
{
    param_t *p = find(h, m);
    if (!p || (p->type != 2 && p->type != 5)) return 0;
    *out = p->nlab;
    return 1;
}

/* the label of list value `index`, or NULL when the list has no such value */
void get_one_list_mnemonic(void *h, int index, const char *m, const char **result)
{
    param_t *p = find(h, m);
    *result = NULL;
    if (!p) return;
    for (int i = 0; i < p->nlab; i++) if (p->lab_val[i] == index) *result = p->lab_txt[i];
}

/* the list values, in a buffer the instance owns */
int get_possible_list_values(void *h, int *n, int16_t **values, const char *m)
{
    pam_t *pam = h;
    param_t *p = find(pam, m);
    if (!p || (p->type != 2 && p->type != 5)) return 0;
    for (int i = 0; i < p->nlab; i++) pam->list_buf[i] = (int16_t)p->lab_val[i];
    *n = p->nlab;
    *values = pam->list_buf;
    return 1;
}

int get_number_of_mixed_mnemonics(void *h, int *out, const char *m)
{
    param_t *p = find(h, m);
    if (!p || p->type != 3) return 0;
    *out = p->nlab;
    return 1;
}

const char *get_one_mixed_specific_value(void *h, uint16_t *value, int32_t index, const char *m)
{
    param_t *p = find(h, m);
    if (!p || index < 0 || index >= p->nlab) return NULL;
    *value = (uint16_t)p->lab_val[index];
    return p->lab_txt[index];
}
