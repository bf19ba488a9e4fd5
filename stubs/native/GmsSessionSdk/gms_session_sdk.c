/* Stand-in for the native GMS session SDK (GmsSessionSdk) that CSharpGMS P/Invokes: the exports it
 * calls, speaking plain frames over TCP to the GMS peer stand-in (stubs/Servers/Gms). One frame is
 * u32 length of the rest, u8 type, u32 sequence, u16 word (service type or status), u32 header length,
 * header, body; integers little-endian. */
#include <arpa/inet.h>
#include <netdb.h>
#include <poll.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

typedef void (*log_fn)(const char *msg);
typedef void (*event_fn)(void *session, int event, int error, const char *msg);
typedef void (*server_push_fn)(void *session, const char *head, unsigned head_len, const char *body, unsigned body_len);
typedef void (*response_fn)(void *ctx, int result, const char *head, unsigned head_len, const char *body, unsigned body_len);
typedef void (*push_result_fn)(void *ctx, int result);

enum { ST_CREATED, ST_CONNECTING, ST_AUTHING, ST_READY, ST_NOT_EXIST };          /* GMSSessionState */
enum { EV_READY, EV_CONNECT_FAILED, EV_BREAK };                                   /* SessoionEvent */
enum { RES_OK, RES_TIMEOUT, RES_FAILED };                                         /* GmsRequestResult / GmsPushResult */
enum { F_AUTH = 1, F_AUTH_REPLY, F_REQUEST, F_RESPONSE, F_PUSH, F_PUSH_ACK, F_SERVER_PUSH, F_HEARTBEAT };
enum { LOG_DEBUG, LOG_INFO, LOG_WARN, LOG_ERROR };

typedef struct pending {
    struct pending *next;
    uint32_t seq;
    int is_push;
    void *ctx;
    void *callback;
    time_t deadline;
} pending;

typedef struct site { char host[256]; int port; } site;

typedef struct session {
    site sites[8];
    int nsites;
    event_fn on_event;
    server_push_fn on_push;
    int fd;
    volatile int state, stop, running;
    int detached, destroyed; /* DisConnect / DestroySession called from the session's own callback */
    pthread_t thread;
    pthread_mutex_t lock; /* guards writes on fd, seq and the pending list */
    uint32_t seq;
    pending *pending;
    char *auth_head;
    unsigned auth_head_len;
} session;

static int g_level = LOG_INFO;
static log_fn g_log;
static unsigned g_check_interval = 1;
static char *g_auth;
static unsigned g_auth_len;
static int g_proxy_type;
static char g_proxy_host[256], g_proxy_account[128], g_proxy_password[128];
static int g_proxy_port;

static void gms_log(int level, const char *fmt, ...)
{
    char buf[512];
    va_list ap;
    if (!g_log || level < g_level) return;
    va_start(ap, fmt);
    vsnprintf(buf, sizeof buf, fmt, ap);
    va_end(ap);
    g_log(buf);
}

static void copy_str(char *dst, size_t size, const char *src)
{
    snprintf(dst, size, "%s", src ? src : "");
}

int InitSdk(int log_level, log_fn log, unsigned timeout_check_interval, const char *gms_lib_path)
{
    g_level = log_level;
    g_log = log;
    g_check_interval = timeout_check_interval ? timeout_check_interval : 1;
    gms_log(LOG_INFO, "GmsSessionSdk initialised (library %s)", gms_lib_path ? gms_lib_path : "-");
    return 1;
}

void SetProxy(int type, const char *host, unsigned short port, const char *account, const char *password)
{
    g_proxy_type = type;
    copy_str(g_proxy_host, sizeof g_proxy_host, host);
    g_proxy_port = port;
    copy_str(g_proxy_account, sizeof g_proxy_account, account);
    copy_str(g_proxy_password, sizeof g_proxy_password, password);
}

void SetAuthInfo(const char *auth_info, unsigned len)
{
    char *copy = malloc(len + 1);
    memcpy(copy, auth_info, len);
    copy[len] = 0;
    free(g_auth);
    g_auth = copy;
    g_auth_len = len;
}

/* Reads the "Host"/"Port" pairs of the server info JSON (ServerInfoModel.Sites). */
static int parse_sites(session *s, const char *json)
{
    const char *p = json ? strstr(json, "\"Sites\"") : NULL;
    while (p && s->nsites < 8 && (p = strstr(p, "\"Host\""))) {
        site *st = &s->sites[s->nsites];
        const char *q = strchr(p + 6, '"'), *end, *port;
        if (!q || !(end = strchr(q + 1, '"'))) break;
        q++;
        if (strstr(q, "://") && strstr(q, "://") < end) q = strstr(q, "://") + 3;
        snprintf(st->host, sizeof st->host, "%.*s", (int)(end - q), q);
        port = strstr(end, "\"Port\"");
        if (!port) break;
        st->port = atoi(strchr(port + 6, ':') + 1);
        s->nsites++;
        p = end;
    }
    return s->nsites;
}

void *CreateSession(const char *server_info, event_fn on_event, server_push_fn on_push, int *error)
{
    session *s = calloc(1, sizeof *s);
    if (!parse_sites(s, server_info)) {
        gms_log(LOG_ERROR, "CreateSession: no site in server info");
        free(s);
        *error = 1;
        return NULL;
    }
    s->on_event = on_event;
    s->on_push = on_push;
    s->fd = -1;
    pthread_mutex_init(&s->lock, NULL);
    *error = 0;
    return s;
}

int GetSessionState(void *h)
{
    return h ? ((session *)h)->state : ST_NOT_EXIST;
}

static int write_all(int fd, const void *data, size_t len)
{
    const char *p = data;
    while (len) {
        ssize_t n = send(fd, p, len, MSG_NOSIGNAL);
        if (n <= 0) return 0;
        p += n;
        len -= (size_t)n;
    }
    return 1;
}

static int read_all(int fd, void *data, size_t len)
{
    char *p = data;
    while (len) {
        ssize_t n = recv(fd, p, len, 0);
        if (n <= 0) return 0;
        p += n;
        len -= (size_t)n;
    }
    return 1;
}

static void put32(unsigned char *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }
static uint32_t get32(const unsigned char *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }

/* Caller holds s->lock. */
static int send_frame(session *s, int type, uint32_t seq, uint16_t word, const void *head, uint32_t head_len,
                      const void *body, uint32_t body_len)
{
    unsigned char h[15];
    put32(h, 11 + head_len + body_len);
    h[4] = (unsigned char)type;
    put32(h + 5, seq);
    h[9] = word & 0xff;
    h[10] = word >> 8;
    put32(h + 11, head_len);
    return s->fd >= 0 && write_all(s->fd, h, sizeof h) && write_all(s->fd, head, head_len) && write_all(s->fd, body, body_len);
}

static int dial(const char *host, int port)
{
    struct addrinfo hints = { 0 }, *res, *ai;
    char service[16];
    int fd = -1;
    hints.ai_socktype = SOCK_STREAM;
    snprintf(service, sizeof service, "%d", port);
    if (getaddrinfo(host, service, &hints, &res)) return -1;
    for (ai = res; ai && fd < 0; ai = ai->ai_next) {
        fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
        if (fd >= 0 && connect(fd, ai->ai_addr, ai->ai_addrlen)) { close(fd); fd = -1; }
    }
    freeaddrinfo(res);
    return fd;
}

static void base64(const char *in, char *out)
{
    static const char t[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    size_t n = strlen(in), i;
    for (i = 0; i < n; i += 3) {
        uint32_t v = (unsigned char)in[i] << 16 | (i + 1 < n ? (unsigned char)in[i + 1] << 8 : 0) | (i + 2 < n ? (unsigned char)in[i + 2] : 0);
        *out++ = t[v >> 18 & 63];
        *out++ = t[v >> 12 & 63];
        *out++ = i + 1 < n ? t[v >> 6 & 63] : '=';
        *out++ = i + 2 < n ? t[v & 63] : '=';
    }
    *out = 0;
}

/* Direct connection, or a tunnel through the HTTP proxy set by SetProxy. */
static int open_site(const site *st)
{
    char req[1024], cred[300], auth[420] = "", reply[1024];
    size_t got = 0;
    int fd;
    if (g_proxy_type == 0) return dial(st->host, st->port);
    if (g_proxy_type != 1) {
        gms_log(LOG_ERROR, "proxy type %d is not supported", g_proxy_type);
        return -1;
    }
    if ((fd = dial(g_proxy_host, g_proxy_port)) < 0) return -1;
    if (g_proxy_account[0]) {
        snprintf(cred, sizeof cred, "%s:%s", g_proxy_account, g_proxy_password);
        strcpy(auth, "Proxy-Authorization: Basic ");
        base64(cred, auth + strlen(auth));
        strcat(auth, "\r\n");
    }
    snprintf(req, sizeof req, "CONNECT %s:%d HTTP/1.1\r\nHost: %s:%d\r\n%s\r\n", st->host, st->port, st->host, st->port, auth);
    if (!write_all(fd, req, strlen(req))) { close(fd); return -1; }
    while (got < sizeof reply - 1 && read_all(fd, reply + got, 1)) {
        reply[++got] = 0;
        if (got >= 4 && !memcmp(reply + got - 4, "\r\n\r\n", 4)) break;
    }
    if (got < 12 || strncmp(reply + 9, "200", 3)) {
        gms_log(LOG_ERROR, "proxy refused the tunnel to %s:%d", st->host, st->port);
        close(fd);
        return -1;
    }
    return fd;
}

static pending *take_pending(session *s, uint32_t seq)
{
    pending **pp, *p;
    pthread_mutex_lock(&s->lock);
    for (pp = &s->pending; (p = *pp) && p->seq != seq; pp = &p->next) ;
    if (p) *pp = p->next;
    pthread_mutex_unlock(&s->lock);
    return p;
}

static void finish(pending *p, int result, const char *head, unsigned head_len, const char *body, unsigned body_len)
{
    if (p->is_push) ((push_result_fn)p->callback)(p->ctx, result);
    else ((response_fn)p->callback)(p->ctx, result, head, head_len, body, body_len);
    free(p);
}

/* Ends the pending calls whose time is up (or all of them), outside the lock. */
static void expire(session *s, int all)
{
    pending **pp, *p, *done = NULL;
    time_t now = time(NULL);
    pthread_mutex_lock(&s->lock);
    for (pp = &s->pending; (p = *pp);) {
        if (all || now >= p->deadline) { *pp = p->next; p->next = done; done = p; }
        else pp = &p->next;
    }
    pthread_mutex_unlock(&s->lock);
    while ((p = done)) {
        done = p->next;
        finish(p, all ? RES_FAILED : RES_TIMEOUT, NULL, 0, NULL, 0);
    }
}

static void handle(session *s, int type, uint32_t seq, unsigned word, const char *head, uint32_t head_len,
                   const char *body, uint32_t body_len)
{
    pending *p;
    switch (type) {
    case F_AUTH_REPLY:
        if (word == 0) {
            s->state = ST_READY;
            gms_log(LOG_INFO, "session ready: %s", body);
            s->on_event(s, EV_READY, 0, body);
        } else {
            s->state = ST_CREATED;
            gms_log(LOG_WARN, "session refused (%u): %s", word, body);
            s->on_event(s, EV_CONNECT_FAILED, (int)word, body);
        }
        break;
    case F_RESPONSE:
    case F_PUSH_ACK:
        if (!(p = take_pending(s, seq))) break;
        if (type == F_RESPONSE && !p->is_push) finish(p, RES_OK, head, head_len, body, body_len);
        else finish(p, word == 0 ? RES_OK : RES_FAILED, NULL, 0, NULL, 0);
        break;
    case F_SERVER_PUSH:
        s->on_push(s, head, head_len, body, body_len);
        break;
    }
}

static void *run(void *arg)
{
    session *s = arg;
    int i, fd = -1;
    for (i = 0; i < s->nsites && fd < 0 && !s->stop; i++)
        if ((fd = open_site(&s->sites[i])) >= 0) gms_log(LOG_INFO, "connected to %s:%d", s->sites[i].host, s->sites[i].port);
    pthread_mutex_lock(&s->lock);
    s->fd = fd;
    s->state = fd < 0 ? ST_CREATED : ST_AUTHING;
    if (fd >= 0 && !send_frame(s, F_AUTH, 0, 0, s->auth_head, s->auth_head_len, g_auth, g_auth ? g_auth_len : 0))
        s->state = ST_CREATED;
    pthread_mutex_unlock(&s->lock);
    if (s->state == ST_CREATED) {
        if (!s->stop) s->on_event(s, EV_CONNECT_FAILED, -1, "no site could be reached");
        return NULL;
    }
    while (!s->stop && s->state != ST_CREATED) {
        struct pollfd pfd = { fd, POLLIN, 0 };
        unsigned char h[15];
        char *data;
        uint32_t len, head_len;
        int ok;
        if (poll(&pfd, 1, (int)g_check_interval * 1000) > 0) {
            if (!read_all(fd, h, 4) || (len = get32(h)) < 11 || len > (64u << 20) || !read_all(fd, h + 4, 11)) break;
            head_len = get32(h + 11);
            if (head_len > len - 11) break;
            data = malloc(len - 11 + 1);
            ok = read_all(fd, data, len - 11);
            data[len - 11] = 0;
            if (ok && !s->stop)
                handle(s, h[4], get32(h + 5), h[9] | h[10] << 8, data, head_len, data + head_len, len - 11 - head_len);
            free(data);
            if (!ok) break;
        }
        expire(s, 0);
    }
    if (!s->stop && s->state != ST_CREATED) {
        s->state = ST_CREATED;
        gms_log(LOG_WARN, "session broken");
        s->on_event(s, EV_BREAK, 0, "connection closed");
    }
    expire(s, 1);
    if (s->detached) {
        close(fd);
        if (s->destroyed) {
            pthread_mutex_destroy(&s->lock);
            free(s->auth_head);
            free(s);
        }
    }
    return NULL;
}

int ConnectSessionAsync(void *h, const char *auth_head, unsigned len)
{
    session *s = h;
    if (!s || s->running) return 0;
    free(s->auth_head);
    s->auth_head = malloc(len + 1);
    memcpy(s->auth_head, auth_head, len);
    s->auth_head[len] = 0;
    s->auth_head_len = len;
    s->stop = 0;
    s->state = ST_CONNECTING;
    if (pthread_create(&s->thread, NULL, run, s)) {
        s->state = ST_CREATED;
        return 0;
    }
    s->running = 1;
    return 1;
}

void DisConnect(void *h)
{
    session *s = h;
    if (!s || !s->running) return;
    s->stop = 1;
    pthread_mutex_lock(&s->lock);
    if (s->fd >= 0) shutdown(s->fd, SHUT_RDWR);
    pthread_mutex_unlock(&s->lock);
    if (pthread_equal(pthread_self(), s->thread)) {
        s->detached = 1;
        pthread_detach(s->thread);
    } else {
        pthread_join(s->thread, NULL);
        if (s->fd >= 0) close(s->fd);
    }
    s->fd = -1;
    s->running = 0;
    s->state = ST_CREATED;
}

void DestroySession(void *h)
{
    session *s = h;
    if (!s) return;
    DisConnect(s);
    if (s->detached) {
        s->destroyed = 1;
        return;
    }
    pthread_mutex_destroy(&s->lock);
    free(s->auth_head);
    free(s);
}

static int send_call(session *s, int type, void *ctx, void *callback, unsigned timeout, unsigned short service,
                     const char *head, const char *body, unsigned body_len)
{
    pending *p;
    int ok;
    if (!s || s->state != ST_READY) return 0;
    p = calloc(1, sizeof *p);
    p->is_push = type == F_PUSH;
    p->ctx = ctx;
    p->callback = callback;
    p->deadline = time(NULL) + timeout;
    pthread_mutex_lock(&s->lock);
    p->seq = ++s->seq;
    p->next = s->pending;
    s->pending = p;
    ok = send_frame(s, type, p->seq, service, head, head ? (uint32_t)strlen(head) : 0, body, body ? body_len : 0);
    if (!ok) s->pending = p->next;
    pthread_mutex_unlock(&s->lock);
    if (!ok) free(p);
    return ok;
}

int DoRequestAsync(void *h, void *ctx, response_fn callback, unsigned timeout, unsigned short service,
                   const char *head, const char *body, unsigned body_len)
{
    return send_call(h, F_REQUEST, ctx, (void *)callback, timeout, service, head, body, body_len);
}

int PushGmsMessage(void *h, void *ctx, push_result_fn callback, unsigned timeout, unsigned short service,
                   const char *head, const char *body, unsigned body_len)
{
    return send_call(h, F_PUSH, ctx, (void *)callback, timeout, service, head, body, body_len);
}

int SendEmptyPackage(void *h)
{
    session *s = h;
    int ok;
    if (!s || s->state != ST_READY) return 0;
    pthread_mutex_lock(&s->lock);
    ok = send_frame(s, F_HEARTBEAT, 0, 0, NULL, 0, NULL, 0);
    pthread_mutex_unlock(&s->lock);
    return ok;
}
