/* Stands in for PlaySound of the Windows CE system library coredll.dll (used by
 * TORLANOR.RounderButtons.CF2's SoundPlayer for button clicks). This machine has no sound
 * device, so no sound is played; the call reports success as a played sound would. */

int PlaySound(const char *szSound, void *hMod, unsigned int fdwSound)
{
    (void)szSound;
    (void)hMod;
    (void)fdwSound;
    return 1;
}
