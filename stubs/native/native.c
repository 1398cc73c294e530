/* Stand-in of Windows' user32 and of the U3DWindowEventsControl plug-in, for the functions App.cs
   imports. There is no window system: the functions keep the state they are given (the cursor
   set, the window's show state, the fullscreen callback) and hand out stable handles. */
#include <stdint.h>

typedef void (*fullscreen_callback)(void);

static const intptr_t s_window = 0x20001;         /* the player's one window */
static const intptr_t s_default_cursor = 0x10003; /* the system arrow */
static intptr_t s_cursor = 0x10003;               /* user32's current cursor */
static intptr_t s_proc_cursor = 0x10003;          /* the cursor the plug-in keeps showing */
static int s_visible = 1;
static int s_intercepting = 0;
static fullscreen_callback s_fullscreen_callback = 0;

intptr_t GetForegroundWindow(void) { return s_window; }

/* nCmdShow 0 (SW_HIDE) hides, the others show; returns whether the window was visible. */
int ShowWindow(intptr_t window, int cmd_show) {
  int was_visible = s_visible;
  if (window == s_window) s_visible = cmd_show != 0;
  return was_visible;
}

/* The same file always gives the same handle (FNV-1a of its UTF-8 path), never 0. */
intptr_t LoadCursorFromFile(const char *filename) {
  uint32_t hash = 2166136261u;
  for (; *filename; filename++) hash = (hash ^ (unsigned char)*filename) * 16777619u;
  return (intptr_t)(hash | 1);
}

/* Returns the previous cursor. */
intptr_t SetCursor(intptr_t cursor) {
  intptr_t previous = s_cursor;
  s_cursor = cursor;
  return previous;
}

intptr_t GetCursor(void) { return s_cursor; }

void win32_proc_set_cursor(intptr_t cursor) { s_proc_cursor = cursor; }

intptr_t win32_proc_get_cursor(void) { return s_proc_cursor; }

intptr_t win32_proc_get_default_cursor(void) { return s_default_cursor; }

/* Kept for the window's fullscreen toggle, which never comes without a window system. */
void win32_proc_set_fullscreen_callback(fullscreen_callback callback) { s_fullscreen_callback = callback; }

/* Starts intercepting the window's events; false when already intercepting. */
int win32_proc_intercept_init(void) {
  int started = !s_intercepting;
  s_intercepting = 1;
  return started;
}

void win32_proc_intercept_release(void) {
  s_intercepting = 0;
  s_fullscreen_callback = 0;
}
