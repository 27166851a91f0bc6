using System;
using System.Text;

namespace SetupWizard
{
    public class WordWrap
    {
        /// <summary>
        /// Breaks text into lines of at most width characters at spaces; a word longer than width
        /// stands on a line of its own. Line breaks already in the text are kept. Null gives null.
        /// </summary>
        public static string Wrap(string text, int width)
        {
            if (string.IsNullOrEmpty(text) || width < 1)
                return text;

            StringBuilder result = new StringBuilder();
            string[] lines = text.Replace("\r\n", "\n").Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    result.Append(Environment.NewLine);

                int lineLength = 0;
                foreach (string word in lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (lineLength > 0 && lineLength + 1 + word.Length > width)
                    {
                        result.Append(Environment.NewLine);
                        lineLength = 0;
                    }
                    else if (lineLength > 0)
                    {
                        result.Append(' ');
                        lineLength++;
                    }
                    result.Append(word);
                    lineLength += word.Length;
                }
            }
            return result.ToString();
        }
    }
}
