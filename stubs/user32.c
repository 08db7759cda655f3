/*
 * Stand-in for Windows' user32.dll, which Linux lacks: a small plain library that answers the
 * calls Man.Windows.Forms makes, for Mono on non-Windows machines only. It is not Windows:
 * there is no RichEdit renderer behind EM_FORMATRANGE (it draws nothing and reports the whole
 * range as fitting on the page) and no window behind the scroll calls (they only remember the
 * position of each window's bar).
 */
#include <stdint.h>

#define EM_FORMATRANGE 0x439
#define SIF_RANGE 0x1
#define SIF_POS 0x4
#define MAX_BARS 64

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { void *hdc, *hdcTarget; RECT rc, rcPage; int32_t cpMin, cpMax; } FORMATRANGE;
typedef struct { uint32_t cbSize, fMask; int32_t nMin, nMax; uint32_t nPage; int32_t nPos, nTrackPos; } SCROLLINFO;
typedef struct { void *hwnd; int32_t bar, min, max, pos; } BAR;

static BAR bars[MAX_BARS];
static int barCount;

intptr_t SendMessage(void *hwnd, int32_t msg, intptr_t wParam, intptr_t lParam)
{
    if (msg == EM_FORMATRANGE && lParam != 0)
        return ((FORMATRANGE *)lParam)->cpMax;
    return 0;
}

int32_t PostMessage(void *hwnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
    return 1;
}

/* The bar of a window, remembered from the first call that names it (the last slot is shared when all are taken). */
static BAR *findBar(void *hwnd, int32_t bar)
{
    int i;
    for (i = 0; i < barCount; i++)
        if (bars[i].hwnd == hwnd && bars[i].bar == bar)
            return &bars[i];
    if (barCount < MAX_BARS)
        barCount++;
    bars[barCount - 1] = (BAR){ hwnd, bar, 0, 0, 0 };
    return &bars[barCount - 1];
}

int32_t SetScrollInfo(void *hwnd, int32_t bar, SCROLLINFO *si, int32_t redraw)
{
    BAR *b = findBar(hwnd, bar);
    if (si->fMask & SIF_RANGE) {
        b->min = si->nMin;
        b->max = si->nMax;
    }
    if (si->fMask & SIF_POS)
        b->pos = si->nPos;
    if (b->pos < b->min)
        b->pos = b->min;
    if (b->pos > b->max)
        b->pos = b->max;
    return b->pos;
}

int32_t GetScrollInfo(void *hwnd, int32_t bar, SCROLLINFO *si)
{
    BAR *b = findBar(hwnd, bar);
    if (si->fMask & SIF_RANGE) {
        si->nMin = b->min;
        si->nMax = b->max;
    }
    if (si->fMask & SIF_POS)
        si->nPos = b->pos;
    return 1;
}
