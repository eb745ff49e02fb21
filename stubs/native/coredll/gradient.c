/* Stands in for GradientFill of the Windows CE system library coredll.dll (used by the handheld's
 * BluetoothSelection to paint its input buttons), for rectangles (GRADIENT_FILL_RECT_H/_V), as
 * Windows does it: each rectangle runs from its upper-left vertex to its lower-right vertex (right
 * and bottom edges excluded), the colour going linearly from the first vertex's colour to the
 * second's, left to right or top to bottom; the vertices' alpha is not used.
 *
 * The device context is the one Graphics.GetHdc gives under Mono: libgdiplus hands out the
 * GpGraphics itself as the HDC and marks it busy until ReleaseHdc. So the fill releases it, draws
 * one solid line of the gradient at a time on that same Graphics (its transform and clip apply,
 * as a Windows device context's would), and takes it back again for the caller's ReleaseHdc.
 * A device context that is not such a Graphics is left alone and the call fails. */

#include <dlfcn.h>
#include <stdint.h>

typedef struct { int32_t x, y; uint16_t Red, Green, Blue, Alpha; } TRIVERTEX;
typedef struct { uint32_t UpperLeft, LowerRight; } GRADIENT_RECT;

#define GRADIENT_FILL_RECT_H 0
#define GRADIENT_FILL_RECT_V 1

typedef int (*GetDCFn)(void *graphics, void **hdc);
typedef int (*ReleaseDCFn)(void *graphics, void *hdc);
typedef int (*CreateSolidFillFn)(uint32_t argb, void **brush);
typedef int (*FillRectangleIFn)(void *graphics, void *brush, int x, int y, int width, int height);
typedef int (*DeleteBrushFn)(void *brush);

static void *gdiplus(const char *name)
{
    static void *lib;
    if (!lib)
        lib = dlopen("libgdiplus.so.0", RTLD_LAZY | RTLD_NOLOAD);
    if (!lib)
        lib = dlopen("libgdiplus.so.0", RTLD_LAZY);
    return lib ? dlsym(lib, name) : 0;
}

/* The colour a fraction num/den of the way from a to b, opaque ARGB. */
static uint32_t blend(const TRIVERTEX *a, const TRIVERTEX *b, long num, long den)
{
    long r = (a->Red >> 8) + ((long)(b->Red >> 8) - (a->Red >> 8)) * num / den;
    long g = (a->Green >> 8) + ((long)(b->Green >> 8) - (a->Green >> 8)) * num / den;
    long bl = (a->Blue >> 8) + ((long)(b->Blue >> 8) - (a->Blue >> 8)) * num / den;
    return 0xFF000000u | (uint32_t)(r << 16) | (uint32_t)(g << 8) | (uint32_t)bl;
}

int GradientFill(void *hdc, const TRIVERTEX *pVertex, uint32_t dwNumVertex,
                 const GRADIENT_RECT *pMesh, uint32_t dwNumMesh, uint32_t dwMode)
{
    GetDCFn getDC = (GetDCFn)gdiplus("GdipGetDC");
    ReleaseDCFn releaseDC = (ReleaseDCFn)gdiplus("GdipReleaseDC");
    CreateSolidFillFn createSolidFill = (CreateSolidFillFn)gdiplus("GdipCreateSolidFill");
    FillRectangleIFn fillRectangle = (FillRectangleIFn)gdiplus("GdipFillRectangleI");
    DeleteBrushFn deleteBrush = (DeleteBrushFn)gdiplus("GdipDeleteBrush");
    void *again = 0;
    int ok = 1;
    uint32_t m;

    if (!getDC || !releaseDC || !createSolidFill || !fillRectangle || !deleteBrush
        || !hdc || !pVertex || !pMesh || dwMode > GRADIENT_FILL_RECT_V)
        return 0;
    /* Only a device context handed out by GdipGetDC can be released this way. */
    if (releaseDC(hdc, hdc) != 0)
        return 0;

    for (m = 0; m < dwNumMesh && ok; m++)
    {
        const TRIVERTEX *a, *b;
        int left, top, right, bottom, steps, i;
        if (pMesh[m].UpperLeft >= dwNumVertex || pMesh[m].LowerRight >= dwNumVertex)
        {
            ok = 0;
            break;
        }
        a = &pVertex[pMesh[m].UpperLeft];
        b = &pVertex[pMesh[m].LowerRight];
        /* The vertices may come in either order; the colours stay with their vertices. */
        left = a->x < b->x ? a->x : b->x;
        right = a->x < b->x ? b->x : a->x;
        top = a->y < b->y ? a->y : b->y;
        bottom = a->y < b->y ? b->y : a->y;
        if (dwMode == GRADIENT_FILL_RECT_H && a->x > b->x)
        {
            const TRIVERTEX *t = a; a = b; b = t;
        }
        if (dwMode == GRADIENT_FILL_RECT_V && a->y > b->y)
        {
            const TRIVERTEX *t = a; a = b; b = t;
        }
        steps = dwMode == GRADIENT_FILL_RECT_H ? right - left : bottom - top;
        for (i = 0; i < steps && ok; i++)
        {
            void *brush = 0;
            /* The last line takes the end colour. */
            uint32_t colour = blend(a, b, i, steps > 1 ? steps - 1 : 1);
            if (createSolidFill(colour, &brush) != 0)
            {
                ok = 0;
                break;
            }
            if (dwMode == GRADIENT_FILL_RECT_H)
                ok = fillRectangle(hdc, brush, left + i, top, 1, bottom - top) == 0;
            else
                ok = fillRectangle(hdc, brush, left, top + i, right - left, 1) == 0;
            deleteBrush(brush);
        }
    }

    /* Busy again, so the caller's ReleaseHdc finds the device context as it left it. */
    getDC(hdc, &again);
    return ok;
}
