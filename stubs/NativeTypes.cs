// Stand-in for the Win32 and DirectShow native types that the library only holds pointers to,
// or reads as plain data; in the global namespace, as native types of a mixed assembly are.
using System.Runtime.InteropServices;

public struct IGraphBuilder { }
public struct IMediaControl { }
public struct IFileSinkFilter { }
public struct IVMRDeinterlaceControl { }
public struct IVMRMixerBitmap { }
public struct IVMRMixerControl { }
public struct IVMRDeinterlaceControl9 { }
public struct IVMRMixerBitmap9 { }
public struct IVMRMixerControl9 { }
public struct IEVRFilterConfig { }
public struct IEVRDeinterlaceControl { }
public struct IMFVideoMixerBitmap { }
public struct IMFGetService { }
public struct HWND { }
public struct HDC { }
public struct HBITMAP { }
public struct VideoInfoHeader2 { }

/// <summary>
/// Win32 BITMAPINFOHEADER, 40 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct BITMAPINFOHEADER
{
    public uint biSize;
    public int biWidth;
    public int biHeight;
    public ushort biPlanes;
    public ushort biBitCount;
    public uint biCompression;
    public uint biSizeImage;
    public int biXPelsPerMeter;
    public int biYPelsPerMeter;
    public uint biClrUsed;
    public uint biClrImportant;
}

/// <summary>
/// DirectShow's PIN_DIRECTION.
/// </summary>
public enum PinDirection
{
    Input = 0,
    Output = 1
}
