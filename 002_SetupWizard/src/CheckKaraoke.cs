using System;

namespace SetupWizard
{
    // Only what compiles for now: the issue "The remaining pages: themes, karaoke, thank-you,
    // verify and print, DVD codec, config editor, launched tools, links" makes it real.
    public class CheckKaraoke : IDisposable
    {
        public CheckKaraoke(XmlSetting setting, int top)
        {
        }

        public void Dispose()
        {
        }
    }
}
