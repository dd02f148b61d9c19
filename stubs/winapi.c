// Stand-in for the Windows DLLs user32.dll and gdi32.dll, for Mono on X11: only the eight
// functions that ShowMouse.Utils.WinAPI declares. GetDC gives a DC on an X window, the root
// window for the screen; a memory DC is a libgdiplus graphics over a pixel buffer of its own,
// which Graphics.FromHdc accepts; BitBlt copies pixels between the two with XGetImage and
// XPutImage.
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

/// A DC. A memory DC's handle is its graphics, its pixels are screen sized and its bounds are
/// those of the selected bitmap; a window DC has no pixels, its handle is itself and its bounds
/// are those of its X window.
typedef struct DC
{
    void *pGraphics;
    void *pImage;
    uint32_t *puiPixels;
    int iWidth;
    Bitmap *pbmSelected;
    Window wWindow;
    struct DC *pNext;
} DC;

static Display *pDisplay;
static GC gcScreen;
static DC *pFirstDC;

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

/// Gives the link in the list that holds the DC, or the NULL link at its end where the handle
/// is no DC.
static DC **FindDC(void *hDC)
{
    DC **ppLink = &pFirstDC;
    while (*ppLink != NULL && (*ppLink)->pGraphics != hDC)
    {
        ppLink = &(*ppLink)->pNext;
    }
    return ppLink;
}

/// Makes a DC with nothing in it and puts it first in the list.
static DC *NewDC(void)
{
    DC *pDC = calloc(1, sizeof(DC));
    OpenScreen();
    pDC->pNext = pFirstDC;
    pFirstDC = pDC;
    return pDC;
}

/// Takes a DC out of the list; NULL where the handle is no DC.
static DC *UnlinkDC(void *hDC)
{
    DC **ppLink = FindDC(hDC);
    DC *pDC = *ppLink;
    if (pDC != NULL)
    {
        *ppLink = pDC->pNext;
    }
    return pDC;
}

void *GetDC(void *hWnd)
{
    DC *pDC = NewDC();
    pDC->wWindow = hWnd == NULL ? DefaultRootWindow(pDisplay) : (Window)hWnd;
    pDC->pGraphics = pDC;
    return pDC;
}

int ReleaseDC(void *hWnd, void *hDC)
{
    DC *pDC = UnlinkDC(hDC);
    free(pDC);
    return pDC != NULL;
}

void *CreateCompatibleDC(void *hDC)
{
    DC *pDC = NewDC();
    int iHeight;
    pDC->iWidth = DisplayWidth(pDisplay, DefaultScreen(pDisplay));
    iHeight = DisplayHeight(pDisplay, DefaultScreen(pDisplay));
    pDC->puiPixels = calloc((size_t)pDC->iWidth * iHeight, sizeof(uint32_t));
    GdipCreateBitmapFromScan0(pDC->iWidth, iHeight, pDC->iWidth * 4, PixelFormat32bppRGB, pDC->puiPixels, &pDC->pImage);
    GdipGetImageGraphicsContext(pDC->pImage, &pDC->pGraphics);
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
    DC *pDC = *FindDC(hDC);
    Bitmap *pbmOld = pDC->pbmSelected;
    pDC->pbmSelected = hObject;
    return pbmOld;
}

/// Gives the bounds of a DC: the selected bitmap's for a memory DC, its window's for a window DC.
static void GetBounds(DC *pDC, int *piWidth, int *piHeight)
{
    Window wRoot;
    int iX, iY;
    unsigned int uiWidth, uiHeight, uiBorder, uiDepth;
    if (pDC->puiPixels != NULL)
    {
        *piWidth = pDC->pbmSelected->iWidth;
        *piHeight = pDC->pbmSelected->iHeight;
        return;
    }
    XGetGeometry(pDisplay, pDC->wWindow, &wRoot, &iX, &iY, &uiWidth, &uiHeight, &uiBorder, &uiDepth);
    *piWidth = (int)uiWidth;
    *piHeight = (int)uiHeight;
}

/// Copies a rectangle between a window DC and a memory DC (or two memory DCs), only where it
/// lies inside both, so a rectangle that leaves the screen copies its part on the screen; a
/// handle that is no DC copies nothing.
int BitBlt(void *hDest, int iXDest, int iYDest, int iWidth, int iHeight, void *hSrc, int iXSrc, int iYSrc, uint32_t uiRop)
{
    int iDestWidth, iDestHeight, iSrcWidth, iSrcHeight, iX, iY;
    DC *pDest = *FindDC(hDest);
    DC *pSrc = *FindDC(hSrc);
    XImage *pimgScreen = NULL;
    if (pDest == NULL || pSrc == NULL)
    {
        return 0;
    }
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
    if (pSrc->puiPixels == NULL || pDest->puiPixels == NULL)
    {
        pimgScreen = pSrc->puiPixels == NULL ? XGetImage(pDisplay, pSrc->wWindow, iXSrc, iYSrc, iWidth, iHeight, AllPlanes, ZPixmap)
                                             : XGetImage(pDisplay, pDest->wWindow, iXDest, iYDest, iWidth, iHeight, AllPlanes, ZPixmap);
    }
    for (iY = 0; iY < iHeight; iY++)
    {
        for (iX = 0; iX < iWidth; iX++)
        {
            uint32_t uiPixel = pSrc->puiPixels == NULL ? (uint32_t)XGetPixel(pimgScreen, iX, iY)
                                                       : pSrc->puiPixels[(iYSrc + iY) * pSrc->iWidth + iXSrc + iX];
            if (pDest->puiPixels == NULL)
            {
                XPutPixel(pimgScreen, iX, iY, uiPixel & 0x00FFFFFF);
            }
            else
            {
                pDest->puiPixels[(iYDest + iY) * pDest->iWidth + iXDest + iX] = uiPixel | 0xFF000000;
            }
        }
    }
    if (pDest->puiPixels == NULL)
    {
        XPutImage(pDisplay, pDest->wWindow, gcScreen, pimgScreen, 0, 0, iXDest, iYDest, iWidth, iHeight);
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
    DC *pDC = UnlinkDC(hDC);
    if (pDC == NULL)
    {
        return 0;
    }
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
