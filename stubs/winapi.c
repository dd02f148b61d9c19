// Stand-in for the Windows DLLs user32.dll and gdi32.dll, for Mono on X11: only the eight
// functions that ShowMouse.Utils.WinAPI declares. The screen DC is the X root window; a memory
// DC is a libgdiplus graphics over a pixel buffer of its own, which Graphics.FromHdc accepts;
// BitBlt copies pixels between the two with XGetImage and XPutImage.
#include <stdint.h>
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

// The few GDI+ calls used; Debian ships no libgdiplus headers.
typedef struct
{
    uint32_t uiVersion;
    void *pDebugCallback;
    int bNoBackgroundThread;
    int bNoExternalCodecs;
} GdiplusStartupInput;
int GdiplusStartup(uintptr_t *puiToken, const GdiplusStartupInput *pInput, void *pOutput);
int GdipCreateBitmapFromScan0(int iWidth, int iHeight, int iStride, int iFormat, void *pScan0, void **ppBitmap);
int GdipGetImageGraphicsContext(void *pImage, void **ppGraphics);
int GdipDeleteGraphics(void *pGraphics);
int GdipDisposeImage(void *pImage);
#define PixelFormat32bppRGB 0x00022009

/// A bitmap made by CreateCompatibleBitmap: only its size, as the pixels live in the DC.
typedef struct
{
    int iWidth;
    int iHeight;
} Bitmap;

/// A memory DC: its handle is the graphics, its pixels are screen sized, its bounds are those
/// of the selected bitmap.
typedef struct MemoryDC
{
    void *pGraphics;
    void *pImage;
    uint32_t *puiPixels;
    int iWidth;
    Bitmap *pbmSelected;
    struct MemoryDC *pNext;
} MemoryDC;

static Display *pDisplay;
static GC gcScreen;
static MemoryDC *pFirstDC;

static void OpenScreen(void)
{
    if (pDisplay == NULL)
    {
        GdiplusStartupInput gsiInput = { 1, NULL, 0, 0 };
        uintptr_t uiToken;
        XGCValues gcvValues;
        GdiplusStartup(&uiToken, &gsiInput, NULL);
        pDisplay = XOpenDisplay(NULL);
        gcvValues.subwindow_mode = IncludeInferiors;
        gcScreen = XCreateGC(pDisplay, DefaultRootWindow(pDisplay), GCSubwindowMode, &gcvValues);
    }
}

static MemoryDC *FindDC(void *hDC)
{
    MemoryDC *pDC = pFirstDC;
    while (pDC != NULL && pDC->pGraphics != hDC)
    {
        pDC = pDC->pNext;
    }
    return pDC;
}

void *GetDC(void *hWnd)
{
    OpenScreen();
    return (void *)DefaultRootWindow(pDisplay);
}

int ReleaseDC(void *hWnd, void *hDC)
{
    return 1;
}

void *CreateCompatibleDC(void *hDC)
{
    MemoryDC *pDC = calloc(1, sizeof(MemoryDC));
    int iHeight;
    OpenScreen();
    pDC->iWidth = DisplayWidth(pDisplay, DefaultScreen(pDisplay));
    iHeight = DisplayHeight(pDisplay, DefaultScreen(pDisplay));
    pDC->puiPixels = calloc((size_t)pDC->iWidth * iHeight, sizeof(uint32_t));
    GdipCreateBitmapFromScan0(pDC->iWidth, iHeight, pDC->iWidth * 4, PixelFormat32bppRGB, pDC->puiPixels, &pDC->pImage);
    GdipGetImageGraphicsContext(pDC->pImage, &pDC->pGraphics);
    pDC->pNext = pFirstDC;
    pFirstDC = pDC;
    return pDC->pGraphics;
}

void *CreateCompatibleBitmap(void *hDC, int iWidth, int iHeight)
{
    Bitmap *pbm = malloc(sizeof(Bitmap));
    pbm->iWidth = iWidth;
    pbm->iHeight = iHeight;
    return pbm;
}

void *SelectObject(void *hDC, void *hObject)
{
    MemoryDC *pDC = FindDC(hDC);
    Bitmap *pbmOld = pDC->pbmSelected;
    pDC->pbmSelected = hObject;
    return pbmOld;
}

/// Gives the bounds of a DC: the selected bitmap's for a memory DC, the screen's for none.
static void GetBounds(MemoryDC *pDC, int *piWidth, int *piHeight)
{
    *piWidth = pDC == NULL ? DisplayWidth(pDisplay, DefaultScreen(pDisplay)) : pDC->pbmSelected->iWidth;
    *piHeight = pDC == NULL ? DisplayHeight(pDisplay, DefaultScreen(pDisplay)) : pDC->pbmSelected->iHeight;
}

/// Copies a rectangle between the screen and a memory DC (or two memory DCs), only where it
/// lies inside both, so a rectangle that leaves the screen copies its part on the screen.
int BitBlt(void *hDest, int iXDest, int iYDest, int iWidth, int iHeight, void *hSrc, int iXSrc, int iYSrc, uint32_t uiRop)
{
    int iDestWidth, iDestHeight, iSrcWidth, iSrcHeight, iX, iY;
    MemoryDC *pDest = FindDC(hDest);
    MemoryDC *pSrc = FindDC(hSrc);
    XImage *pimgScreen = NULL;
    GetBounds(pDest, &iDestWidth, &iDestHeight);
    GetBounds(pSrc, &iSrcWidth, &iSrcHeight);
    // Move the start inside both bounds, then cut the size to what both still hold.
    iX = iXDest < 0 ? -iXDest : 0;
    iX = iXSrc + iX < 0 ? -iXSrc : iX;
    iY = iYDest < 0 ? -iYDest : 0;
    iY = iYSrc + iY < 0 ? -iYSrc : iY;
    iXDest += iX;
    iXSrc += iX;
    iWidth -= iX;
    iYDest += iY;
    iYSrc += iY;
    iHeight -= iY;
    iWidth = iXDest + iWidth > iDestWidth ? iDestWidth - iXDest : iWidth;
    iWidth = iXSrc + iWidth > iSrcWidth ? iSrcWidth - iXSrc : iWidth;
    iHeight = iYDest + iHeight > iDestHeight ? iDestHeight - iYDest : iHeight;
    iHeight = iYSrc + iHeight > iSrcHeight ? iSrcHeight - iYSrc : iHeight;
    if (uiRop != 0x00CC0020 || iWidth <= 0 || iHeight <= 0)
    {
        return 0;
    }
    if (pSrc == NULL || pDest == NULL)
    {
        pimgScreen = pSrc == NULL ? XGetImage(pDisplay, (Drawable)hSrc, iXSrc, iYSrc, iWidth, iHeight, AllPlanes, ZPixmap)
                                  : XGetImage(pDisplay, (Drawable)hDest, iXDest, iYDest, iWidth, iHeight, AllPlanes, ZPixmap);
    }
    for (iY = 0; iY < iHeight; iY++)
    {
        for (iX = 0; iX < iWidth; iX++)
        {
            uint32_t uiPixel = pSrc == NULL ? (uint32_t)XGetPixel(pimgScreen, iX, iY)
                                            : pSrc->puiPixels[(iYSrc + iY) * pSrc->iWidth + iXSrc + iX];
            if (pDest == NULL)
            {
                XPutPixel(pimgScreen, iX, iY, uiPixel & 0x00FFFFFF);
            }
            else
            {
                pDest->puiPixels[(iYDest + iY) * pDest->iWidth + iXDest + iX] = uiPixel | 0xFF000000;
            }
        }
    }
    if (pDest == NULL)
    {
        XPutImage(pDisplay, (Drawable)hDest, gcScreen, pimgScreen, 0, 0, iXDest, iYDest, iWidth, iHeight);
        XSync(pDisplay, False);
    }
    if (pimgScreen != NULL)
    {
        XDestroyImage(pimgScreen);
    }
    return 1;
}

int DeleteDC(void *hDC)
{
    MemoryDC **ppLink = &pFirstDC;
    MemoryDC *pDC;
    while (*ppLink != NULL && (*ppLink)->pGraphics != hDC)
    {
        ppLink = &(*ppLink)->pNext;
    }
    pDC = *ppLink;
    if (pDC == NULL)
    {
        return 0;
    }
    *ppLink = pDC->pNext;
    GdipDeleteGraphics(pDC->pGraphics);
    GdipDisposeImage(pDC->pImage);
    free(pDC->puiPixels);
    free(pDC);
    return 1;
}

int DeleteObject(void *hObject)
{
    free(hObject);
    return 1;
}
