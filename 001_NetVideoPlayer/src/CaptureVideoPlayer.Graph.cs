using System;
using System.Runtime.InteropServices;

namespace NetVideoPlayer
{
    public partial class CaptureVideoPlayer
    {
        /// <summary>
        /// Builds the capture graph, runs it and takes the video format from the sample
        /// grabber's connected media type. A graph already held is cleaned up first.
        /// </summary>
        public unsafe void StartCapture(int width, int height)
        {
            InternalCleanup();
            pC = C.Build(width, height);
            pC->Run();
            var pmt = pC->GetConnectedMediaType();
            pVih = (tagVIDEOINFOHEADER*)Marshal.AllocHGlobal(sizeof(tagVIDEOINFOHEADER));
            *pVih = *(tagVIDEOINFOHEADER*)pmt->pbFormat;
            MyDeleteMediaType(pmt);
            W = pVih->bmiHeader.biWidth;
            H = pVih->bmiHeader.biHeight;
            // A DIB row is padded to a multiple of 4 bytes.
            pitch = (W * pVih->bmiHeader.biBitCount + 31) / 32 * 4;
            SetState(PLAYER_STATE.PLAYER_STATE_Playing);
        }

        /// <summary>
        /// Stops the graph, if one is held.
        /// </summary>
        public unsafe void Stop()
        {
            if (pC == null)
                return;
            pC->Stop();
            // Nothing tells the two graph-stopped states apart; the first one is used.
            SetState(PLAYER_STATE.PLAYER_STATE_Graph_Stopped1);
        }

        /// <summary>
        /// Releases the graph and the video format and forgets both.
        /// </summary>
        public unsafe void ReleaseInterfaces()
        {
            if (pC != null)
                C.Release(pC);
            pC = null;
            if (pVih != null)
                Marshal.FreeHGlobal((IntPtr)pVih);
            pVih = null;
            SetState(PLAYER_STATE.PLAYER_STATE_Uninitialized);
        }

        /// <summary>
        /// The cleanup that Dispose(true) runs.
        /// </summary>
        void np()
        {
            InternalCleanup();
        }

        /// <summary>
        /// Copies the current sample, at most l bytes, to the memory at address buf.
        /// </summary>
        public unsafe bool GrabSampleToMemory(int buf, int l, bool flag)
        {
            // Nothing tells what the third argument meant; it changes nothing here.
            if (pC == null || pC->pSample == null || buf == 0 || l <= 0)
                return false;
            var n = Math.Min(l, pC->cbSample);
            Buffer.MemoryCopy(pC->pSample, (byte*)buf, l, n);
            cntgrabs++;
            return true;
        }
    }
}
