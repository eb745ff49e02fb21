/* Stands in for SHGetUIMetrics of the Windows CE shell library aygshell.dll (the probe library's
 * ScanningWindow and ThermaPalm's Settings and FontSizeHelper size their text by it). This desktop
 * has no shell font setting, so it reports the standard 8.25 point font at 96 dpi:
 * SHUIM_FONTSIZE_POINT (1) 825 (hundredths of a point), SHUIM_FONTSIZE_PIXEL (2) 11,
 * SHUIM_FONTSIZE_PERCENTAGE (3) 100. Returns S_OK, or E_INVALIDARG (0x80070057) for another
 * metric or a buffer under 4 bytes. */
#include <stdint.h>
#include <stddef.h>

intptr_t SHGetUIMetrics(uint32_t metric, uint32_t *buffer, uint32_t size, uint32_t *required)
{
    static const uint32_t values[] = {0, 825, 11, 100};
    if (required)
        *required = sizeof(uint32_t);
    if (metric < 1 || metric > 3 || size < sizeof(uint32_t) || buffer == NULL)
        return (intptr_t)(int32_t)0x80070057;
    *buffer = values[metric];
    return 0;
}
