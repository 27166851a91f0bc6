using System;
using System.Runtime.InteropServices;
using NetVideoPlayer;
using Xunit;

public unsafe class CaptureVideoPlayerTests
{
    [DllImport("libc")]
    static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

    [DllImport("libc")]
    static extern int munmap(IntPtr addr, UIntPtr length);

    /// <summary>
    /// Runs the body with memory mapped below 2^31, as GrabSampleToMemory takes a 32-bit address.
    /// </summary>
    static void WithLowMemory(int size, Action<IntPtr> body)
    {
        // The address is only a hint to mmap, so the assertion checks both for failure (-1) and
        // that the mapping really landed at or below int.MaxValue.
        var mem = mmap((IntPtr)0x10000000, (UIntPtr)(uint)size, 0x1 | 0x2, 0x02 | 0x20, -1, IntPtr.Zero);
        Assert.True(mem != (IntPtr)(-1) && (long)mem <= int.MaxValue, "no memory at a low address");
        try
        {
            body(mem);
        }
        finally
        {
            // Runs even when the body's assertions throw, so a failed test leaves no mapping
            // behind.
            munmap(mem, (UIntPtr)(uint)size);
        }
    }

    [Fact]
    public void StartedReportsGraphFormatAndState()
    {
        using (var player = new CaptureVideoPlayer())
        {
            player.StartCapture(6, 4);
            Assert.Equal(6, player.VideoWidth());
            Assert.Equal(4, player.VideoHeight());
            // 6 pixels times 4 bytes per row.
            Assert.Equal(24, player.VideoPitch());
            Assert.Equal(PLAYER_STATE.PLAYER_STATE_Playing, player.State());
        }
    }

    [Fact]
    public void GrabCopiesCurrentSample()
    {
        using (var player = new CaptureVideoPlayer())
        {
            player.StartCapture(6, 4);
            WithLowMemory(96, mem =>
            {
                // 96 bytes is the whole 6x4x4 sample, and the cast of the address to int loses
                // nothing because WithLowMemory mapped it below 2^31.
                Assert.True(player.GrabSampleToMemory((int)(long)mem, 96));
                // Pixel (5, 3) starts at byte (3 * 6 + 5) * 4 = 92.
                var p = (byte*)mem;
                // Pixel (5, 3) of the test pattern: blue 5, green 3, red 8, alpha 255.
                Assert.Equal(new byte[] { 5, 3, 8, 255 }, new[] { p[92], p[93], p[94], p[95] });
                Assert.Equal(1, player.cntgrabs);
            });
        }
    }

    [Fact]
    public void GrabCopiesAtMostL()
    {
        using (var player = new CaptureVideoPlayer())
        {
            player.StartCapture(6, 4);
            WithLowMemory(96, mem =>
            {
                var p = (byte*)mem;
                // A marker just past the 8-byte limit must survive, while byte 7, the alpha of
                // pixel (1, 0), is overwritten with 255.
                p[8] = 0xAA;
                Assert.True(player.GrabSampleToMemory((int)(long)mem, 8));
                Assert.Equal(255, p[7]);
                Assert.Equal(0xAA, p[8]);
            });
        }
    }

    [Fact]
    public void GrabRefusesWhenNotStarted()
    {
        using (var player = new CaptureVideoPlayer())
        {
            WithLowMemory(96, mem =>
            {
                Assert.False(player.GrabSampleToMemory((int)(long)mem, 96));
                Assert.Equal(0, player.cntgrabs);
            });
        }
    }

    [Fact]
    public void CleanupAndDisposeStopAndRelease()
    {
        var player = new CaptureVideoPlayer();
        player.StartCapture(6, 4);
        // InternalCleanup returns the player to Uninitialized, and StartCapture works again after
        // it.
        player.InternalCleanup();
        Assert.Equal(PLAYER_STATE.PLAYER_STATE_Uninitialized, player.State());
        player.StartCapture(6, 4);
        player.Stop();
        Assert.Equal(PLAYER_STATE.PLAYER_STATE_Graph_Stopped1, player.State());
        player.Dispose();
        Assert.Equal(PLAYER_STATE.PLAYER_STATE_Uninitialized, player.State());
        // After Dispose the grab reports false, as for a player never started.
        WithLowMemory(96, mem => Assert.False(player.GrabSampleToMemory((int)(long)mem, 96)));
    }
}
