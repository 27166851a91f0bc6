using System;

namespace SetupWizard
{
    // Only what compiles for now: the issue "Wizard modes, the custom and search pages,
    // -sections and the HTML snapshot" makes it real.
    public class SearchSelect : IDisposable
    {
        public SearchSelect(XmlSectionArray sections, int top)
        {
        }

        public void Dispose()
        {
        }
    }
}
