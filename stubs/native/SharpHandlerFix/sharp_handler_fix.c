/* Stand-in for the native library lib/libsharphandlerfix.so that X11SigsegHandler (DrabeTia.B2BApp, and DrabeTia.B2CApp's App)
 * P/Invokes around CEF's start-up.
 *   save_c_sharp_default_handler     keeps the SIGSEGV action now installed (the .NET runtime's)
 *   restore_c_sharp_default_handler  puts the kept action back (with sigaction), undoing any handler
 *                                    installed in between; without a save before it, it does nothing */
#include <signal.h>
#include <stddef.h>

static struct sigaction saved;
static int have_saved;

void save_c_sharp_default_handler(void)
{
    have_saved = sigaction(SIGSEGV, NULL, &saved) == 0;
}

void restore_c_sharp_default_handler(void)
{
    if (have_saved) sigaction(SIGSEGV, &saved, NULL);
}
