/*
 * Stand-in for Windows' user32.dll, which this machine hasn't got. Built by gcc into libuser32.so
 * beside Particitoo.exe, where Mono finds it for [DllImport("user32.dll")].
 * It keeps the cursor position and the installed hook procedures:
 *   SetCursorPos / GetCursorPos                           the cursor position
 *   SetWindowsHookEx / UnhookWindowsHookEx / CallNextHookEx  the hook chains, newest first
 *   ShowScrollBar                                         no scroll bars here: succeeds for a window
 * and, for tests and tries, DeliverHookInput: a low-level mouse or keyboard event given to the
 * hooks of that kind as Windows would; a mouse move nobody swallowed moves the cursor.
 */
#include <stddef.h>
#include <stdint.h>

typedef intptr_t (*HOOKPROC)(int code, uintptr_t wParam, intptr_t lParam);

typedef struct { int x, y; } POINT;

#define WH_MOUSE_LL 14
#define WM_MOUSEMOVE 0x0200
#define MAX_HOOKS 32

/* the installed hooks, oldest first */
static struct { intptr_t handle; int id; HOOKPROC proc; } s_hooks[MAX_HOOKS];
static int s_count;
static intptr_t s_lastHandle;
static POINT s_cursor;

int SetCursorPos(int x, int y)
{
    s_cursor.x = x;
    s_cursor.y = y;
    return 1;
}

int GetCursorPos(POINT *pt)
{
    if (pt == NULL)
        return 0;
    *pt = s_cursor;
    return 1;
}

void *SetWindowsHookEx(int idHook, HOOKPROC lpfn, void *hMod, unsigned int dwThreadId)
{
    (void)hMod;
    (void)dwThreadId;
    if (lpfn == NULL || s_count == MAX_HOOKS)
        return NULL;
    s_hooks[s_count].handle = ++s_lastHandle;
    s_hooks[s_count].id = idHook;
    s_hooks[s_count].proc = lpfn;
    s_count++;
    return (void *)s_lastHandle;
}

/* The place of the hook in s_hooks, or -1. */
static int Find(void *hhk)
{
    for (int i = 0; i < s_count; i++)
        if (s_hooks[i].handle == (intptr_t)hhk)
            return i;
    return -1;
}

int UnhookWindowsHookEx(void *hhk)
{
    int i = Find(hhk);
    if (i < 0)
        return 0;
    for (s_count--; i < s_count; i++)
        s_hooks[i] = s_hooks[i + 1];
    return 1;
}

/* Calls the newest hook of that kind installed before place 'below'; 0 when there is none. */
static intptr_t CallFrom(int idHook, int below, int code, uintptr_t wParam, intptr_t lParam)
{
    for (int i = below - 1; i >= 0; i--)
        if (s_hooks[i].id == idHook)
            return s_hooks[i].proc(code, wParam, lParam);
    return 0;
}

intptr_t CallNextHookEx(void *hhk, int nCode, uintptr_t wParam, intptr_t lParam)
{
    int i = Find(hhk);
    return i < 0 ? 0 : CallFrom(s_hooks[i].id, i, nCode, wParam, lParam);
}

int ShowScrollBar(void *hWnd, int wBar, int bShow)
{
    (void)wBar;
    (void)bShow;
    return hWnd != NULL;
}

/* lParam points at an MSLLHOOKSTRUCT (its POINT first) or a KBDLLHOOKSTRUCT. Returns the hooks'
   answer: nonzero when the input was swallowed. */
intptr_t DeliverHookInput(int idHook, uintptr_t wParam, void *lParam)
{
    intptr_t answer = CallFrom(idHook, s_count, 0 /* HC_ACTION */, wParam, (intptr_t)lParam);
    if (answer == 0 && idHook == WH_MOUSE_LL && wParam == WM_MOUSEMOVE)
        s_cursor = *(POINT *)lParam;
    return answer;
}
