/* Stand-in for user32.dll: message-only windows, one message queue per thread, device-change notifications of the virtual bus. */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar;
typedef intptr_t (*WNDPROC)(intptr_t, uint32_t, intptr_t, intptr_t);

typedef struct { uint32_t cbSize, style; WNDPROC proc; int32_t clsExtra, wndExtra; intptr_t inst, icon, cursor, brush; const wchar *menu, *name; intptr_t iconSm; } WNDCLASSEXW;
typedef struct { intptr_t hwnd; uint32_t message; intptr_t wParam, lParam; uint32_t time; int32_t x, y; } MSG;

typedef struct queue { pthread_mutex_t lock; pthread_cond_t ready; MSG *items; int count, cap; } queue;
typedef struct { intptr_t handle; wchar *cls, *title; WNDPROC proc; queue *q; } window;
typedef struct { wchar *name; int16_t atom; WNDPROC proc; } wclass;
typedef struct { intptr_t handle, hwnd; uint8_t guid[16]; } notification;

#define WM_QUIT 0x0012
#define WM_DEVICECHANGE 0x0219

static pthread_mutex_t guard = PTHREAD_MUTEX_INITIALIZER;
static wclass *classes; static int nclasses;
static window *windows; static int nwindows;
static notification *notes; static int nnotes;
static int16_t next_atom = (int16_t)0xC000;
static intptr_t next_handle = 0x10000;
static __thread queue *thread_queue;

static size_t wlen(const wchar *s) { size_t n = 0; while (s[n]) n++; return n; }
static wchar *wdup(const wchar *s) { if (!s) return 0; size_t n = (wlen(s) + 1) * 2; wchar *d = malloc(n); memcpy(d, s, n); return d; }
static int weq(const wchar *a, const wchar *b) { return a && b && wlen(a) == wlen(b) && !memcmp(a, b, wlen(a) * 2); }

static queue *current_queue(void)
{
    if (!thread_queue) {
        thread_queue = calloc(1, sizeof(queue));
        pthread_mutex_init(&thread_queue->lock, 0);
        pthread_cond_init(&thread_queue->ready, 0);
    }
    return thread_queue;
}

static window *find(intptr_t hwnd)
{
    for (int i = 0; i < nwindows; i++)
        if (windows[i].handle == hwnd) return &windows[i];
    return 0;
}

int16_t RegisterClassExW(const WNDCLASSEXW *wc)
{
    int16_t atom = 0;
    pthread_mutex_lock(&guard);
    int taken = 0;
    for (int i = 0; i < nclasses; i++) taken |= weq(classes[i].name, wc->name);
    if (wc->name && wc->proc && !taken) {
        classes = realloc(classes, (nclasses + 1) * sizeof(wclass));
        atom = next_atom++;
        classes[nclasses++] = (wclass){ wdup(wc->name), atom, wc->proc };
    }
    pthread_mutex_unlock(&guard);
    return atom;
}

int UnregisterClassW(intptr_t atom, intptr_t inst)
{
    int ok = 0;
    pthread_mutex_lock(&guard);
    for (int i = 0; i < nclasses && !ok; i++)
        if ((classes[i].atom & 0xffff) == atom) { free(classes[i].name); classes[i] = classes[--nclasses]; ok = 1; }
    pthread_mutex_unlock(&guard);
    return ok;
}

intptr_t CreateWindowExW(uint32_t exStyle, const wchar *cls, const wchar *title, uint32_t style, int x, int y, int w, int h,
    intptr_t parent, intptr_t menu, intptr_t inst, intptr_t param)
{
    intptr_t handle = 0;
    queue *q = current_queue();
    pthread_mutex_lock(&guard);
    for (int i = 0; i < nclasses; i++)
        if (weq(classes[i].name, cls)) {
            windows = realloc(windows, (nwindows + 1) * sizeof(window));
            handle = next_handle++;
            windows[nwindows++] = (window){ handle, wdup(cls), wdup(title), classes[i].proc, q };
            break;
        }
    pthread_mutex_unlock(&guard);
    return handle;
}

int DestroyWindow(intptr_t hwnd)
{
    int ok = 0;
    pthread_mutex_lock(&guard);
    for (int i = nnotes - 1; i >= 0; i--)
        if (notes[i].hwnd == hwnd) notes[i] = notes[--nnotes];
    for (int i = 0; i < nwindows; i++)
        if (windows[i].handle == hwnd) {
            free(windows[i].cls); free(windows[i].title);
            memmove(&windows[i], &windows[i + 1], (nwindows - i - 1) * sizeof(window));
            nwindows--; ok = 1; break;
        }
    pthread_mutex_unlock(&guard);
    return ok;
}

intptr_t DefWindowProcW(intptr_t hwnd, uint32_t msg, intptr_t wParam, intptr_t lParam) { return 0; }

int GetMessageW(MSG *msg, intptr_t hwnd, uint32_t min, uint32_t max)
{
    queue *q = current_queue();
    pthread_mutex_lock(&q->lock);
    while (q->count == 0) pthread_cond_wait(&q->ready, &q->lock);
    *msg = q->items[0];
    memmove(q->items, q->items + 1, --q->count * sizeof(MSG));
    pthread_mutex_unlock(&q->lock);
    return msg->message == WM_QUIT ? 0 : 1;
}

int TranslateMessage(const MSG *msg) { return 0; }

intptr_t DispatchMessageW(const MSG *msg)
{
    pthread_mutex_lock(&guard);
    window *w = find(msg->hwnd);
    WNDPROC proc = w ? w->proc : 0;
    pthread_mutex_unlock(&guard);
    return proc ? proc(msg->hwnd, msg->message, msg->wParam, msg->lParam) : 0;
}

int PostMessageW(intptr_t hwnd, uint32_t message, intptr_t wParam, intptr_t lParam)
{
    pthread_mutex_lock(&guard);
    window *w = find(hwnd);
    queue *q = w ? w->q : 0;
    pthread_mutex_unlock(&guard);
    if (!q) return 0;
    pthread_mutex_lock(&q->lock);
    if (q->count == q->cap) q->items = realloc(q->items, (q->cap = q->cap * 2 + 8) * sizeof(MSG));
    q->items[q->count++] = (MSG){ hwnd, message, wParam, lParam, 0, 0, 0 };
    pthread_cond_signal(&q->ready);
    pthread_mutex_unlock(&q->lock);
    return 1;
}

/* The window procedure runs on the sending thread. */
intptr_t SendMessageW(intptr_t hwnd, uint32_t message, intptr_t wParam, intptr_t lParam)
{
    pthread_mutex_lock(&guard);
    window *w = find(hwnd);
    WNDPROC proc = w ? w->proc : 0;
    pthread_mutex_unlock(&guard);
    return proc ? proc(hwnd, message, wParam, lParam) : 0;
}

/* Walks the message-only windows in creation order, starting after childAfter. */
intptr_t FindWindowExW(intptr_t parent, intptr_t childAfter, const wchar *cls, const wchar *title)
{
    intptr_t found = 0;
    pthread_mutex_lock(&guard);
    int start = 0;
    if (childAfter) { window *w = find(childAfter); start = w ? (int)(w - windows) + 1 : nwindows; }
    for (int i = start; i < nwindows && !found; i++)
        if ((!cls || weq(windows[i].cls, cls)) && (!title || weq(windows[i].title, title))) found = windows[i].handle;
    pthread_mutex_unlock(&guard);
    return found;
}

int GetClassNameW(intptr_t hwnd, wchar *name, int max)
{
    int n = 0;
    pthread_mutex_lock(&guard);
    window *w = find(hwnd);
    if (w && max > 0) {
        n = (int)wlen(w->cls);
        if (n > max - 1) n = max - 1;
        memcpy(name, w->cls, n * 2);
        name[n] = 0;
    }
    pthread_mutex_unlock(&guard);
    return n;
}

int ChangeWindowMessageFilterEx(intptr_t hwnd, uint32_t msg, uint32_t action, void *info) { return 1; }

/* Reads the interface class from a DEV_BROADCAST_DEVICEINTERFACE filter (size, type, reserved, GUID). */
intptr_t RegisterDeviceNotificationW(intptr_t hwnd, const uint8_t *filter, uint32_t flags)
{
    intptr_t handle = 0;
    pthread_mutex_lock(&guard);
    if (find(hwnd) && *(const int32_t *)(filter + 4) == 5) {
        notes = realloc(notes, (nnotes + 1) * sizeof(notification));
        notes[nnotes] = (notification){ next_handle++, hwnd };
        memcpy(notes[nnotes].guid, filter + 12, 16);
        handle = notes[nnotes++].handle;
    }
    pthread_mutex_unlock(&guard);
    return handle;
}

int UnregisterDeviceNotification(intptr_t handle)
{
    int ok = 0;
    pthread_mutex_lock(&guard);
    for (int i = 0; i < nnotes && !ok; i++)
        if (notes[i].handle == handle) { notes[i] = notes[--nnotes]; ok = 1; }
    pthread_mutex_unlock(&guard);
    return ok;
}

/* Called by the virtual bus: WM_DEVICECHANGE with a DEV_BROADCAST_DEVICEINTERFACE to every window registered for the class. */
void Win32Api_BroadcastDeviceChange(int eventType, const uint8_t *guid, const wchar *path)
{
    pthread_mutex_lock(&guard);
    int n = 0;
    intptr_t *targets = malloc((nnotes + 1) * sizeof(intptr_t));
    for (int i = 0; i < nnotes; i++)
        if (!memcmp(notes[i].guid, guid, 16)) targets[n++] = notes[i].hwnd;
    pthread_mutex_unlock(&guard);
    size_t len = (wlen(path) + 1) * 2, size = 28 + (len > 512 ? len : 512);
    for (int i = 0; i < n; i++) {
        uint8_t *p = calloc(1, size);
        *(int32_t *)p = (int32_t)(28 + len);
        *(int32_t *)(p + 4) = 5;
        memcpy(p + 12, guid, 16);
        memcpy(p + 28, path, len);
        SendMessageW(targets[i], WM_DEVICECHANGE, eventType, (intptr_t)p);
        free(p);
    }
    free(targets);
}
