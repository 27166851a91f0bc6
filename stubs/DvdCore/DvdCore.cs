// Stand-in for the DVD engine (DvdCore), outside code that RalveRix.GetDVDCodecs asks for the
// installed DVD subpicture decoders. It holds only the two members that caller uses and reports
// the decoders named in the environment variable DVDCORE_DECODERS, separated by '|'; none when the
// variable is unset.
using System;

namespace DvdCore
{
    public interface DvdEngine
    {
        int GetVideoSPDecoderCount();
        string GetVideoSPDecoderName(int index);
    }

    public class DvdEngineClass : DvdEngine
    {
        private string[] m_decoders = (Environment.GetEnvironmentVariable("DVDCORE_DECODERS") ?? "").Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

        public int GetVideoSPDecoderCount()
        {
            return m_decoders.Length;
        }

        public string GetVideoSPDecoderName(int index)
        {
            return m_decoders[index];
        }
    }
}
