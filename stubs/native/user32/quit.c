/* Stands in for the Windows user32 PostQuitMessage (004 InitialForm.cs, Close button). On
 * Windows the quit message ends the program's message loop, Application.Run returns and Main
 * ends the process. Mono's message loop is managed and cannot receive a native quit message,
 * so the stand-in ends the process directly with the given exit code, as that would. */
#include <stdlib.h>

void PostQuitMessage(int nExitCode)
{
    exit(nExitCode);
}
