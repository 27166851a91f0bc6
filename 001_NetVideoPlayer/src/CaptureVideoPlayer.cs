/*
 * Defines the player state values and part of a capture video player. The class exposes its cached
 * frame width, height and pitch, gets and sets the state, and frees DirectShow media types. It
 * implements the dispose pattern: Dispose(true) runs np, then takes the object off the
 * finalization queue.
 */
using System;
using System.Runtime.InteropServices;

public enum PLAYER_STATE
{
    PLAYER_STATE_Uninitialized = 0,
    PLAYER_STATE_Graph_Stopped1 = 1,
    PLAYER_STATE_Graph_Stopped2 = 2,
    PLAYER_STATE_Nav_Stopped = 3,
    PLAYER_STATE_Playing = 4,
    PLAYER_STATE_Graph_Paused = 5,
    PLAYER_STATE_Nav_Paused = 6,
    PLAYER_STATE_Scanning = 7
}

namespace NetVideoPlayer
{
    public partial class CaptureVideoPlayer : IDisposable
    {
        private unsafe C* pC;
        public int FrameCount;
        public unsafe sbyte* pBuffer;
        public int cntgrabs;
        public bool m_bFirstPlay;
        public PLAYER_STATE m_State;
        public string lastfile;
        public bool lastaudio;
        private long LastMem;


        private unsafe tagVIDEOINFOHEADER* pVih;
        private int W;
        private int H;
        private int pitch;
        /// <summary>
        /// Forwards to the three-argument overload with false as its last argument, returning that
        /// overload's result unchanged.
        /// </summary>
        public bool GrabSampleToMemory(int buf, int l)
        {
            var t = GrabSampleToMemory(buf, l, false);
            return t;
        }
        public int VideoWidth()
        {
            var l = (W);
            return l;
        }
        public int VideoHeight()
        {
            var l = H;
            return l;
        }
        public int VideoPitch()
        {
            var l = pitch;
            return l;
        }


        /// <summary>
        /// Stop is called before ReleaseInterfaces, so stopping runs while the interfaces are still
        /// held.
        /// </summary>
        public void InternalCleanup()
        {
           
            Stop();
            ReleaseInterfaces();
        }
        public PLAYER_STATE State()
        {
            var l = m_State;
            return l;
        }
        void SetState([In] PLAYER_STATE state)
        {
            m_State = state;

        }
        unsafe void MyDeleteMediaType(_AMMediaType* pmt)
        {
                       
            // Frees the format block and the struct, both task memory as DirectShow allocates them.
            if (pmt == null)
                return;
            // A cbFormat of zero means there is no format block, so only the struct itself is
            // freed.
            if (pmt->cbFormat != 0)
                Marshal.FreeCoTaskMem((IntPtr)pmt->pbFormat);
            Marshal.FreeCoTaskMem((IntPtr)pmt);
        }
        protected virtual void Dispose([In, MarshalAs(UnmanagedType.U1)] bool l)
        {
            // Only the disposing call with true runs np; a false argument does nothing.
            if (l)
                np();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
