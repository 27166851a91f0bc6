namespace SetupWizard
{
    // Only what compiles for now: the issue "Keys and joysticks: capture dialogs, key names and
    // the DirectInput replacement" makes it real. Until then a key shows as its number.
    public class KeyCodes
    {
        public static int KeyToDIK(int virtualKey)
        {
            return virtualKey;
        }

        public static string DIKToString(int dik)
        {
            return dik.ToString();
        }

        public static string KeyToString(int virtualKey)
        {
            return virtualKey.ToString();
        }
    }
}
