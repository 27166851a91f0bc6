using System;

namespace SetupWizard
{
    // Only what compiles for now: the issue "The emulator list page: add, enable, move, clear,
    // sort, export, and the renumbering behind them" makes it real.
    public class CustomMenu : IDisposable
    {
        public void ReplaceEmulator(int[] srcArray, int[] destArray)
        {
        }

        public void Dispose()
        {
        }
    }
}
