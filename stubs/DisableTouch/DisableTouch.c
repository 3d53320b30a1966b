/* Stand-in for the kiosk's native helper DisableTouch.dll (not served): exports
   SetTouchDisableProperty(HWND), called by Veldedor's Shell and Norbezo's SystemHelper.
   Build: x86_64-w64-mingw32-gcc -shared -o DisableTouch.dll DisableTouch.c */
#include <windows.h>
#include <tpcshrd.h>

/* Turns off the window's press-and-hold and flick gestures through the tablet
   service property of the window, and returns TRUE. */
__declspec(dllexport) BOOL __cdecl SetTouchDisableProperty(HWND hWnd)
{
    ATOM atom = GlobalAddAtomA("MicrosoftTabletPenServiceProperty");
    SetPropA(hWnd, "MicrosoftTabletPenServiceProperty",
             (HANDLE)(ULONG_PTR)(TABLET_DISABLE_PRESSANDHOLD | TABLET_DISABLE_FLICKS));
    GlobalDeleteAtom(atom);
    return TRUE;
}
