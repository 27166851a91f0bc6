// Stand-in: the real Crypt decodes strings that the program hides from a reader. This one decodes
// nothing and gives back the text it is given, so CheckRegistry.IsRegistered looks for a key
// that does not exist and answers false.
namespace SetupWizard
{
    public class Crypt
    {
        public static string Decrypt(string text)
        {
            return text;
        }
    }
}
