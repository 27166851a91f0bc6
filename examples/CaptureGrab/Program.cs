using System;
using System.Runtime.InteropServices;
using NetVideoPlayer;

/// <summary>
/// Starts the capture player on the stand-in graph, grabs one sample into memory at a low
/// address (GrabSampleToMemory takes a 32-bit address) and disposes the player.
/// </summary>
static class Program
{
    [DllImport("libc")]
    static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

    [DllImport("libc")]
    static extern int munmap(IntPtr addr, UIntPtr length);

    static unsafe int Main()
    {
        var player = new CaptureVideoPlayer();
        player.StartCapture(320, 240);
        var size = player.VideoPitch() * player.VideoHeight();
        // PROT_READ|PROT_WRITE, MAP_PRIVATE|MAP_ANONYMOUS; the hint asks for an address below 2^31.
        var mem = mmap((IntPtr)0x10000000, (UIntPtr)(uint)size, 0x1 | 0x2, 0x02 | 0x20, -1, IntPtr.Zero);
        if (mem == (IntPtr)(-1) || (long)mem > int.MaxValue)
        {
            Console.Error.WriteLine("no memory at an address that fits in an int");
            return 1;
        }
        var grabbed = player.GrabSampleToMemory((int)(long)mem, size);
        Console.WriteLine("grabbed: " + grabbed + " at 0x" + ((long)mem).ToString("x"));
        Console.WriteLine("width: " + player.VideoWidth());
        Console.WriteLine("height: " + player.VideoHeight());
        Console.WriteLine("pitch: " + player.VideoPitch());
        Console.WriteLine("state: " + player.State());
        var p = (byte*)mem;
        Console.Write("first bytes:");
        for (var i = 0; i < 16; i++)
            Console.Write(" " + p[i].ToString("x2"));
        Console.WriteLine();
        player.Dispose();
        Console.WriteLine("state after dispose: " + player.State());
        munmap(mem, (UIntPtr)(uint)size);
        return 0;
    }
}
