// Stand-in for the UnityJulius native plug-in (a speech engine): it keeps the grammars it is given and
// "hears" the sentence the player names (PLAYER_JULIUS_HEARD), spoken with the microphone's WAV
// (PLAYER_MIC_WAV), and reports Julius's events and results for it.
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <time.h>
#include <unistd.h>
#include <math.h>

#define RATE 16000 /* Julius works on 16 kHz 16-bit mono */
#define CHUNK 1600 /* samples handed on at a time (0.1 s) */

typedef void (*ev_cb)(void);
typedef void (*kv_cb)(const char *, const char *);
typedef void (*recog_cb)(const char **, const char **, const float *, int);
typedef void (*voice_cb)(const short *, int);

enum { EV_READY, EV_START, EV_STOP, EV_RBEGIN, EV_REND, EV_PAUSE, EV_RESUME, EV_P1B, EV_P1E, EV_P2B, EV_P2E, EV_N };
static ev_cb ev[EV_N];
static kv_cb cb_result, cb_result1, cb_log, cb_error;
static recog_cb cb_recog1, cb_recog2;
static voice_cb cb_triggered;

typedef struct { char *name, *dict, *dfa; int active; } grammar;
static grammar gr[256];
static int ngr, ready, tailmargin = 400, rejectlong = 0;
static float scale = 1.0f;
static volatile int stop_req, paused, listening;
static volatile double waiting_for = INFINITY; /* the clock time the listening thread waits for; -INFINITY while it works */

/* The host (stubs/Native/JuliusBridge.cs) binds its clock, its settings and a note that listening starts (so its frame
   loop can keep pace with this engine); without it real time, no sentence. */
static double (*host_now)(void);
static int (*host_setting)(int which, char *buf, int size);
static void (*host_listening)(void);

void unityjulius_stub_bind(double (*now)(void), int (*setting)(int, char *, int), void (*listen)(void))
{
	host_now = now; host_setting = setting; host_listening = listen;
}

/* 1 while the listening thread has work due by the clock time t (the host waits for it before its time moves on) */
int unityjulius_stub_due(double t) { return listening && !paused && waiting_for <= t; }
int unityjulius_stub_listening(void) { return listening; }

static double now(void)
{
	if (host_now) return host_now();
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec + t.tv_nsec / 1e9;
}

static void setting(int which, char *buf, int size)
{
	buf[0] = 0;
	if (host_setting && host_setting(which, buf, size) >= size) buf[0] = 0;
}

static void fire(int e) { if (ev[e]) ev[e](); }
static void log_msg(const char *k, const char *v) { if (cb_log) cb_log(k, v); }

/* waits until the engine's clock reaches t; 0 when a stop was requested first */
static int wait_until(double t)
{
	waiting_for = t;
	while (!stop_req) {
		if (!paused && now() >= t) { waiting_for = -INFINITY; return 1; }
		usleep(1000);
	}
	waiting_for = -INFINITY;
	return 0;
}

static char *copy_text(const char *s, int size)
{
	int n = s ? (int)strlen(s) : 0;
	if (size >= 0 && size < n) n = size;
	char *r = malloc(n + 1);
	if (n) memcpy(r, s, n);
	r[n] = 0;
	return r;
}

static char *read_file(const char *path)
{
	FILE *f = path ? fopen(path, "rb") : NULL;
	if (!f) return NULL;
	fseek(f, 0, SEEK_END);
	long n = ftell(f);
	fseek(f, 0, SEEK_SET);
	char *r = malloc(n + 1);
	r[fread(r, 1, n, f)] = 0;
	fclose(f);
	return r;
}

/* grammar text from memory when given, else from its file */
static char *grammar_text(const char *file, const char *data, int size)
{
	return data ? copy_text(data, size) : read_file(file);
}

static int find(const char *name)
{
	for (int i = 0; i < ngr; i++)
		if (name && strcmp(gr[i].name, name) == 0) return i;
	return -1;
}

static void drop(int i)
{
	free(gr[i].name); free(gr[i].dict); free(gr[i].dfa);
	memmove(gr + i, gr + i + 1, (ngr - i - 1) * sizeof(grammar));
	ngr--;
}

static int add(const char *name, char *dict, char *dfa)
{
	if (!dict || !dfa || !name) { free(dict); free(dfa); return -1; }
	int i = find(name);
	if (i >= 0) drop(i);
	if (ngr == 256) { free(dict); free(dfa); return -1; }
	gr[ngr++] = (grammar){ copy_text(name, -1), dict, dfa, 1 };
	return 0;
}

/* ---------- the sentence against a grammar ---------- */

typedef struct { int cat, order, ntok; char *out, *phones, *norm; } word;
typedef struct { int from, cat, to; } arc;

/* the form the game compares: upper case, ?!., dropped, ' as _, one space between words;
   off/end (when given) take where each word starts and ends */
static int normalize(const char *s, char *dst, int *off, int *end)
{
	int n = 0, k = 0;
	while (*s) {
		while (*s == ' ' || *s == '\t') s++;
		int start = k + (k > 0);
		if (k) dst[k++] = ' ';
		for (; *s && *s != ' ' && *s != '\t'; s++)
			if (!strchr("?!.,", *s)) dst[k++] = *s == '\'' ? '_' : (char)toupper((unsigned char)*s);
		if (k == start) { k -= k > 0; continue; }
		if (off) { off[n] = start; end[n] = k; }
		n++;
	}
	dst[k] = 0;
	return n;
}

static int by_cat(const void *a, const void *b)
{
	const word *x = a, *y = b;
	return x->cat != y->cat ? (x->cat > y->cat) - (x->cat < y->cat) : x->order - y->order;
}

/* dictionary lines: category [output] phonemes; sorted by category, in file order within one */
static int parse_dict(char *text, word **out)
{
	int n = 0, cap = 64;
	word *w = malloc(cap * sizeof(word));
	char *save, *o;
	for (char *line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save)) {
		char *p = line;
		while (isspace((unsigned char)*p)) p++;
		if (!*p || *p == '#') continue;
		if (n == cap) w = realloc(w, (cap *= 2) * sizeof(word));
		word *x = &w[n];
		char *first = p;
		while (*p && !isspace((unsigned char)*p)) p++;
		if (*p) *p++ = 0;
		while (isspace((unsigned char)*p)) p++;
		x->cat = atoi(first);
		x->order = n;
		if (*p == '[' && (o = strchr(p, ']'))) { *o = 0; x->out = p + 1; p = o + 1; }
		else x->out = first;
		while (isspace((unsigned char)*p)) p++;
		x->phones = p;
		x->norm = malloc(strlen(x->out) + 1);
		x->ntok = x->out[0] == '<' ? 0 : normalize(x->out, x->norm, NULL, NULL); /* <s>, </s> and [] are silences */
		n++;
	}
	qsort(w, n, sizeof(word), by_cat);
	*out = w;
	return n;
}

/* DFA lines: state category next-state accept-flag; state 0 takes the last word first, as mkdfa writes it */
static int parse_dfa(char *text, arc **out, char **accept, int *nstate)
{
	int n = 0, cap = 64, ns = 1;
	arc *a = malloc(cap * sizeof(arc));
	char *acc = calloc(1, 1), *save;
	for (char *line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save)) {
		int s, c, t, f;
		if (sscanf(line, "%d %d %d %d", &s, &c, &t, &f) < 4 || s < 0) continue;
		int m = (s > t ? s : t) + 1;
		if (m > ns) { acc = realloc(acc, m); memset(acc + ns, 0, m - ns); ns = m; }
		if (f & 1) acc[s] = 1;
		if (c < 0 || t < 0) continue;
		if (n == cap) a = realloc(a, (cap *= 2) * sizeof(arc));
		a[n++] = (arc){ s, c, t };
	}
	*out = a; *accept = acc; *nstate = ns;
	return n;
}

typedef struct {
	word *w; int nw; arc *a; int na; char *acc; int ns;
	const char *heard; int *off, *end, nt; char *seen; int *path, len, max;
} search;

/* depth-first from state s with the first pos heard words still to take (from the end) */
static int walk(search *q, int s, int pos)
{
	int key = s * (q->nt + 1) + pos;
	if (pos == 0 && q->acc[s]) return 1;
	if (q->seen[key] || q->len == q->max) return 0;
	q->seen[key] = 1;
	for (int i = 0; i < q->na; i++) {
		if (q->a[i].from != s) continue;
		int lo = 0, hi = q->nw; /* first word of the arc's category */
		while (lo < hi) { int m = (lo + hi) / 2; if (q->w[m].cat < q->a[i].cat) lo = m + 1; else hi = m; }
		for (int j = lo; j < q->nw && q->w[j].cat == q->a[i].cat; j++) {
			word *x = &q->w[j];
			if (x->ntok > pos) continue;
			if (x->ntok) {
				int from = q->off[pos - x->ntok], len = q->end[pos - 1] - from;
				if ((int)strlen(x->norm) != len || memcmp(x->norm, q->heard + from, len)) continue;
			}
			q->path[q->len++] = j;
			if (walk(q, q->a[i].to, pos - x->ntok)) return 1;
			q->len--;
		}
	}
	return 0;
}

/* the words of grammar g that say the heard sentence, in spoken order; count, or -1 */
static int decode(grammar *g, const char *heard, int *off, int *end, int nt, const char ***outs, const char ***phones, char **store)
{
	char *dict = copy_text(g->dict, -1), *dfa = copy_text(g->dfa, -1);
	search q = { 0 };
	q.nw = parse_dict(dict, &q.w);
	q.na = parse_dfa(dfa, &q.a, &q.acc, &q.ns);
	q.heard = heard; q.off = off; q.end = end; q.nt = nt;
	q.seen = calloc((size_t)q.ns * (nt + 1), 1);
	q.max = nt + 64;
	q.path = malloc(q.max * sizeof(int));
	int n = walk(&q, 0, nt) ? q.len : -1;
	if (n >= 0) {
		size_t size = 1;
		for (int i = 0; i < n; i++) size += strlen(q.w[q.path[i]].out) + strlen(q.w[q.path[i]].phones) + 2;
		char *p = *store = malloc(size);
		*outs = malloc((n + 1) * sizeof(char *));
		*phones = malloc((n + 1) * sizeof(char *));
		for (int i = 0; i < n; i++) {
			word *x = &q.w[q.path[n - 1 - i]];
			(*outs)[i] = strcpy(p, x->out); p += strlen(p) + 1;
			(*phones)[i] = strcpy(p, x->phones); p += strlen(p) + 1;
		}
	}
	for (int i = 0; i < q.nw; i++) free(q.w[i].norm);
	free(q.w); free(q.a); free(q.acc); free(q.seen); free(q.path); free(dict); free(dfa);
	return n;
}

/* ---------- the device: the microphone's WAV at 16 kHz mono ---------- */

static short *load_wav(const char *path, int *count)
{
	*count = 0;
	FILE *f = path && *path ? fopen(path, "rb") : NULL;
	if (!f) return NULL;
	unsigned char h[12], ch[8];
	int channels = 1, rate = RATE, bits = 16, fmt = 1;
	short *pcm = NULL;
	if (fread(h, 1, 12, f) == 12 && !memcmp(h, "RIFF", 4) && !memcmp(h + 8, "WAVE", 4)) {
		while (fread(ch, 1, 8, f) == 8) {
			unsigned size = ch[4] | ch[5] << 8 | ch[6] << 16 | (unsigned)ch[7] << 24;
			if (!memcmp(ch, "fmt ", 4)) {
				unsigned char b[16];
				if (size < 16 || fread(b, 1, 16, f) != 16) break;
				fmt = b[0] | b[1] << 8; channels = b[2] | b[3] << 8;
				rate = b[4] | b[5] << 8 | b[6] << 16 | b[7] << 24; bits = b[14] | b[15] << 8;
				fseek(f, size - 16 + (size & 1), SEEK_CUR);
			} else if (!memcmp(ch, "data", 4)) {
				if (fmt != 1 || bits != 16 || channels < 1 || rate <= 0) break;
				short *raw = malloc(size + 2);
				int frames = (int)(fread(raw, 1, size, f) / 2 / channels);
				int n = (int)((long long)frames * RATE / rate);
				pcm = malloc((n + 1) * sizeof(short));
				for (int i = 0; i < n; i++) { /* mixed to mono, nearest sample at 16 kHz */
					long k = (long)((long long)i * rate / RATE), sum = 0;
					for (int c = 0; c < channels; c++) sum += raw[k * channels + c];
					pcm[i] = (short)(sum / channels);
				}
				free(raw);
				*count = n;
				break;
			} else fseek(f, size + (size & 1), SEEK_CUR);
		}
	}
	fclose(f);
	return pcm;
}

/* hands on samples from..to as the device captures them, in time; 0 when stopped first */
static int capture(short *pcm, int from, int to, double t0)
{
	for (int i = from; i < to; i += CHUNK) {
		int m = to - i < CHUNK ? to - i : CHUNK;
		if (!wait_until(t0 + (double)(i + m) / RATE)) return 0;
		if (cb_triggered) cb_triggered(pcm + i, m);
	}
	return 1;
}

static void utterance(const char *heard)
{
	int len = (int)strlen(heard), *off = malloc((len + 1) * sizeof(int)), *end = malloc((len + 1) * sizeof(int)), n;
	char *norm = malloc(len + 1), path[4096];
	int nt = normalize(heard, norm, off, end);
	setting(1, path, sizeof path);
	short *speech = load_wav(path, &n);
	if (!speech) { /* no recording: silence at an even 150 words a minute */
		n = nt * RATE * 2 / 5;
		speech = calloc(n + 1, sizeof(short));
	}
	int tail = tailmargin * (RATE / 1000), total = n + tail;
	short *pcm = calloc(total + 1, sizeof(short));
	for (int i = 0; i < n; i++) {
		float v = speech[i] * scale;
		pcm[i] = (short)(v > 32767 ? 32767 : v < -32768 ? -32768 : v);
	}
	free(speech);

	fire(EV_START); fire(EV_RBEGIN); fire(EV_P1B);
	double t0 = now();
	int whole = capture(pcm, 0, n, t0); /* a stop during the speech cuts it */
	if (whole) capture(pcm, n, total, t0);
	fire(EV_STOP);
	fire(EV_P1E);

	const char **outs = NULL, **phones = NULL;
	char *store = NULL;
	int nw = -1;
	if (!whole || (rejectlong > 0 && n / (RATE / 1000) > rejectlong)) log_msg("rejected", heard);
	else for (int g = ngr - 1; g >= 0 && nw < 0; g--) /* the newest active grammar that takes it */
		if (gr[g].active) nw = decode(&gr[g], norm, off, end, nt, &outs, &phones, &store);
	if (nw >= 0) {
		float *conf = malloc((nw + 1) * sizeof(float));
		size_t size = 1;
		for (int i = 0; i < nw; i++) size += strlen(outs[i]) + 1;
		char *sentence = calloc(size, 1);
		for (int i = 0; i < nw; i++) {
			conf[i] = 1.0f;
			if (outs[i][0]) strcat(strcat(sentence, sentence[0] ? " " : ""), outs[i]);
		}
		if (cb_result1) cb_result1("sentence1", sentence);
		if (cb_recog1) cb_recog1(outs, phones, conf, nw);
		fire(EV_P2B); fire(EV_P2E);
		if (cb_result) cb_result("sentence1", sentence);
		if (cb_recog2) cb_recog2(outs, phones, conf, nw);
		free(conf); free(sentence); free(outs); free(phones); free(store);
	} else if (whole) log_msg("recogfail", heard);
	fire(EV_REND);
	free(pcm); free(norm); free(off); free(end);
}

/* ---------- exports ---------- */

int unityjulius_initialize(int argc, const char **argv,
	const char *hmmfile, const void *hmm, int hmmsize, const char *htkfile, const void *htk, int htksize,
	const char *hlistfile, const char *hlist, int hlistsize, const char *gsfile, const void *gs, int gssize,
	const char *dictfile, const char *dict, int dictsize, const char *dfafile, const char *dfa, int dfasize, unsigned char mic)
{
	while (ngr) drop(ngr - 1);
	for (int i = 0; i + 1 < argc; i++) {
		if (argv[i] && strcmp(argv[i], "-tailmargin") == 0) tailmargin = atoi(argv[i + 1]);
		if (argv[i] && strcmp(argv[i], "-rejectlong") == 0) rejectlong = atoi(argv[i + 1]);
	}
	char name[256];
	snprintf(name, sizeof name, "%s", dictfile ? dictfile : "main");
	char *dot = strrchr(name, '.');
	if (dot) *dot = 0;
	if (add(name, grammar_text(dictfile, dict, dictsize), grammar_text(dfafile, dfa, dfasize)) != 0) {
		if (cb_error) cb_error("initialize", "no dictionary or DFA");
		return -1;
	}
	ready = 1;
	log_msg("initialize", name);
	return 0;
}

int unityjulius_release(void)
{
	while (ngr) drop(ngr - 1);
	ready = 0;
	return 0;
}

/* blocks the calling thread until stop_recog, as the engine's recognition loop does */
int unityjulius_start_recog(void)
{
	if (!ready) return -1;
	char heard[4096];
	stop_req = 0;
	waiting_for = -INFINITY;
	listening = 1;
	if (host_listening) host_listening();
	fire(EV_READY);
	setting(0, heard, sizeof heard);
	if (heard[0]) utterance(heard);
	waiting_for = INFINITY; /* until the game stops it */
	while (!stop_req) usleep(1000);
	listening = 0;
	return 0;
}

int unityjulius_stop_recog(void) { stop_req = 1; return 0; }
int unityjulius_pause_recog(void) { paused = 1; fire(EV_PAUSE); return 0; }
int unityjulius_resume_recog(void) { paused = 0; fire(EV_RESUME); return 0; }

int unityjulius_add_grammar(const char *name, const char *dictfile, const char *dict, int dictsize,
	const char *dfafile, const char *dfa, int dfasize)
{
	return add(name, grammar_text(dictfile, dict, dictsize), grammar_text(dfafile, dfa, dfasize));
}

/* the named grammar alone, from its files */
int unityjulius_change_grammer(const char *name, const char *dictfile, const char *dfafile)
{
	char *dict = read_file(dictfile), *dfa = read_file(dfafile);
	if (!dict || !dfa) { free(dict); free(dfa); return -1; }
	while (ngr) drop(ngr - 1);
	return add(name, dict, dfa);
}

int unityjulius_delete_grammar(const char *name) { int i = find(name); if (i < 0) return -1; drop(i); return 0; }
int unityjulius_activate_grammar(const char *name) { int i = find(name); if (i < 0) return -1; gr[i].active = 1; return 0; }
int unityjulius_deactivate_grammar(const char *name) { int i = find(name); if (i < 0) return -1; gr[i].active = 0; return 0; }
int unityjulius_change_input_scaling_factor(float s) { scale = s; return 0; }
int unityjulius_change_tailmargin(int ms) { tailmargin = ms; return 0; }
int unityjulius_change_rejectlong(int ms) { rejectlong = ms; return 0; }

#define EVENT(name, e) int unityjulius_regist_callback_event_##name(ev_cb f) { ev[e] = f; return 0; }
EVENT(speech_ready, EV_READY) EVENT(speech_start, EV_START) EVENT(speech_stop, EV_STOP)
EVENT(recog_begin, EV_RBEGIN) EVENT(recog_end, EV_REND) EVENT(pause, EV_PAUSE) EVENT(resume, EV_RESUME)
EVENT(pass1_begin, EV_P1B) EVENT(pass1_end, EV_P1E) EVENT(pass2_begin, EV_P2B) EVENT(pass2_end, EV_P2E)

int unityjulius_regist_callback_result(kv_cb f) { cb_result = f; return 0; }
int unityjulius_regist_callback_result_pass1(kv_cb f) { cb_result1 = f; return 0; }
int unityjulius_regist_callback_log(kv_cb f) { cb_log = f; return 0; }
int unityjulius_regist_callback_error(kv_cb f) { cb_error = f; return 0; }
int unityjulius_regist_callback_recog_result_pass1(recog_cb f) { cb_recog1 = f; return 0; }
int unityjulius_regist_callback_recog_result_pass2(recog_cb f) { cb_recog2 = f; return 0; }
int unityjulius_regist_adin_triggered_callback(voice_cb f) { cb_triggered = f; return 0; }
/* interim results and phoneme probabilities: this engine gives none */
int unityjulius_regist_callback_result_pass1_interim(void *f) { return 0; }
int unityjulius_regist_callback_result_phoneme_prob(void *f) { return 0; }

/* the app-side audio input: the same device, read in order */
static short *adin;
static int adin_n, adin_pos;
int julius_adin_standby(int sfreq) { return 1; }
int julius_adin_begin(void)
{
	char path[4096];
	setting(1, path, sizeof path);
	free(adin);
	adin = load_wav(path, &adin_n);
	adin_pos = 0;
	return 1;
}
int julius_adin_read(short *buf, int n)
{
	if (n > adin_n - adin_pos) n = adin_n - adin_pos;
	if (n > 0) memcpy(buf, adin + adin_pos, n * sizeof(short)); else n = 0;
	adin_pos += n;
	return n;
}
int julius_adin_end(void) { return 1; }
int julius_adin_terminate(void) { free(adin); adin = NULL; adin_n = adin_pos = 0; return 1; }
