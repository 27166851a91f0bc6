// Only what compiles for now: a stand-in for the DVD engine (DvdCore), which the issue "The
// remaining pages: themes, karaoke, thank-you, verify and print, DVD codec, config editor,
// launched tools, links" makes a plain stand-in.
namespace DvdCore
{
    public interface DvdEngine
    {
        int GetVideoSPDecoderCount();
        string GetVideoSPDecoderName(int index);
    }

    public class DvdEngineClass : DvdEngine
    {
        public int GetVideoSPDecoderCount()
        {
            return 0;
        }

        public string GetVideoSPDecoderName(int index)
        {
            return null;
        }
    }
}
