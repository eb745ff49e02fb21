/* Stands in for QueryPerformanceFrequency and QueryPerformanceCounter of the Windows CE system
 * library coredll.dll (the probe library's ProbeThread times its readings with them): a monotonic
 * counter in nanoseconds, so the frequency is 1e9 per second. */
#include <stdint.h>
#include <time.h>

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000LL;
    return 1;
}

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec ts;
    if (clock_gettime(CLOCK_MONOTONIC, &ts) != 0)
        return 0;
    *count = (int64_t)ts.tv_sec * 1000000000LL + ts.tv_nsec;
    return 1;
}
