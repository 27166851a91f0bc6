// A plain stand-in for the DirectShow capture graph, which is a device: no camera and no
// DirectShow are here. It does the real work of holding a sample buffer: when the graph runs,
// its capture source fills the sample grabber's current sample with a test pattern frame of
// W*H*4 bytes (RGB32) made by its own code. No other answers are canned.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// DirectShow's AM_MEDIA_TYPE, with only the fields used: the format block and its size.
/// </summary>
public unsafe struct _AMMediaType
{
    public uint cbFormat;
    public byte* pbFormat;
}

/// <summary>
/// DirectShow's BITMAPINFOHEADER, with only the fields used.
/// </summary>
public struct tagBITMAPINFOHEADER
{
    public int biWidth;
    public int biHeight;
    public short biBitCount;
    public uint biSizeImage;
}

/// <summary>
/// DirectShow's VIDEOINFOHEADER, with only the field used.
/// </summary>
public struct tagVIDEOINFOHEADER
{
    public tagBITMAPINFOHEADER bmiHeader;
}

/// <summary>
/// The capture graph: a capture source connected to a sample grabber. It lives in unmanaged
/// memory (Build) so the player can hold it through a pointer; Release frees it.
/// </summary>
public unsafe struct C
{
    /// <summary>The format on the pin between the capture source and the sample grabber.</summary>
    public tagVIDEOINFOHEADER vihConnected;
    /// <summary>The sample grabber's current sample; null until the graph has run.</summary>
    public byte* pSample;
    public int cbSample;
    public int running;

    /// <summary>
    /// Builds the graph with a capture source delivering RGB32 frames of the given size.
    /// </summary>
    public static C* Build(int width, int height)
    {
        var p = (C*)Marshal.AllocHGlobal(sizeof(C));
        *p = default(C);
        p->vihConnected.bmiHeader.biWidth = width;
        p->vihConnected.bmiHeader.biHeight = height;
        p->vihConnected.bmiHeader.biBitCount = 32;
        p->vihConnected.bmiHeader.biSizeImage = (uint)(width * height * 4);
        return p;
    }

    /// <summary>
    /// Runs the graph: the capture source delivers a frame, a test pattern whose pixel (x, y)
    /// is blue x, green y, red x + y and alpha 255 (low bytes), to the sample grabber.
    /// </summary>
    public void Run()
    {
        var w = vihConnected.bmiHeader.biWidth;
        var h = vihConnected.bmiHeader.biHeight;
        if (pSample == null)
        {
            cbSample = (int)vihConnected.bmiHeader.biSizeImage;
            pSample = (byte*)Marshal.AllocHGlobal(cbSample);
        }
        for (var y = 0; y < h; y++)
        {
            for (var x = 0; x < w; x++)
            {
                var px = pSample + (y * w + x) * 4;
                px[0] = (byte)x;
                px[1] = (byte)y;
                px[2] = (byte)(x + y);
                px[3] = 255;
            }
        }
        running = 1;
    }

    /// <summary>
    /// Stops the graph; the sample grabber keeps its current sample.
    /// </summary>
    public void Stop()
    {
        running = 0;
    }

    /// <summary>
    /// The sample grabber's connected media type, allocated as DirectShow does (task memory);
    /// the caller frees the format block and the struct.
    /// </summary>
    public _AMMediaType* GetConnectedMediaType()
    {
        var pmt = (_AMMediaType*)Marshal.AllocCoTaskMem(sizeof(_AMMediaType));
        pmt->cbFormat = (uint)sizeof(tagVIDEOINFOHEADER);
        pmt->pbFormat = (byte*)Marshal.AllocCoTaskMem(sizeof(tagVIDEOINFOHEADER));
        *(tagVIDEOINFOHEADER*)pmt->pbFormat = vihConnected;
        return pmt;
    }

    /// <summary>
    /// Releases the graph: frees the current sample and the graph itself.
    /// </summary>
    public static void Release(C* p)
    {
        if (p->pSample != null)
            Marshal.FreeHGlobal((IntPtr)p->pSample);
        Marshal.FreeHGlobal((IntPtr)p);
    }
}
