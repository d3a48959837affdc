/*
 * Stand-in for the Windows shell, which Mono does not have: SHGetFileInfo (shell32.dll) and
 * DestroyIcon (user32.dll) as IconCache calls them. Every file gets the same blank 16x16 icon,
 * made as a libgdiplus HICON; DestroyIcon disposes it. stubs.targets builds it with gcc and
 * ixletor.MessageView.dll.config maps both DLLs to it.
 */
#include <stddef.h>
#include <stdint.h>

typedef struct {
	void *icon;
	void *index;
	uint32_t attributes;
} ShellFileInfo;

extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
extern int GdipCreateHICONFromBitmap(void *bitmap, void **icon);
extern int GdipDisposeImage(void *image);

#define PixelFormat32bppARGB 0x26200A

void *SHGetFileInfo(const char *path, uint32_t fileAttributes, ShellFileInfo *info, uint32_t size, uint32_t flags)
{
	void *bitmap = NULL;

	info->icon = NULL;
	if (GdipCreateBitmapFromScan0(16, 16, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
		return NULL;
	GdipCreateHICONFromBitmap(bitmap, &info->icon);
	GdipDisposeImage(bitmap);
	return info->icon;
}

int DestroyIcon(void *icon)
{
	return GdipDisposeImage(icon) == 0;
}
