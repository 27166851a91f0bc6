namespace SetupWizard
{
    // Only what compiles for now: the issue "The remaining pages: themes, karaoke, thank-you,
    // verify and print, DVD codec, config editor, launched tools, links" makes it real.
    public class PrintTextBox
    {
        public bool SetPrinterSettings()
        {
            return false;
        }

        public void Print(string text)
        {
        }
    }
}
