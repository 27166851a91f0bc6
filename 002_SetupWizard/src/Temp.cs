/*
 * Converts between strings and integers, floats, booleans, rectangles, sizes and points (the
 * shapes as comma-separated text), trims and rewrites strings, reads and writes registry values
 * chosen by hive name, and detects whether the process runs under Wine or Mono. The shape parsers
 * all go through StrToInt, so a malformed number becomes 0 instead of throwing. ReadRegistryValue
 * and WriteRegistryValue obtain keys from GetRegistryKey and close them after one access. Wine
 * detection caches its answer in two static fields shared by every instance. Two enums list
 * emulator sort orders and wizard modes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;

internal class Convert
{
  /// <summary>
  /// Binds to the Wine-only export of ntdll; on Windows the entry point is absent, so calling it
  /// throws.
  /// </summary>
  [DllImport("ntdll.dll")]
  private static extern string wine_get_version();

  public bool IsRunningWine()
  {
    // Only the first call probes; later calls return the cached answer, even across instances,
    // since the flags are static.
    if (Convert.m_wineChecked)
    {
      return Convert.m_wineRunning;
    }
    // Marked checked before probing, so a failed probe is cached as false (m_wineRunning keeps its
    // initial false).
    Convert.m_wineChecked = true;
    try
    {
      // The returned version string is ignored; only whether the call throws matters.
      Convert.wine_get_version();
      Convert.m_wineRunning = true;
      return true;
    }
    catch
    {
    }
    return false;
  }

  public bool IsRunningMono()
  {
    Type type = Type.GetType("Mono.Runtime");
    return type != null;
  }

  public static bool IsInteger(string str)
  {
    return !string.IsNullOrEmpty(str) && System.Text.RegularExpressions.Regex.IsMatch(str.Trim(), "^[\\+\\-]?\\d+$");
  }

  public static int StrToInt(string val)
  {
    int result;
    // On failure TryParse leaves result at 0, so both paths return the same value and bad input
    // yields 0.
    if (int.TryParse(val, out result))
    {
      return result;
    }
    return result;
  }

  public static float StrToSingle(string val)
  {
    float result;
    // Parses with the current culture, so "1,5" and "1.5" read differently by locale; failure
    // yields 0.
    if (float.TryParse(val, out result))
    {
      return result;
    }
    return 0f;
  }

  public static bool StrToBool(string val)
  {
    // Only "true" in any case, or "1", counts as true, both after trimming; "yes" or "on" give
    // false.
    return !string.IsNullOrEmpty(val) && (val.Trim().ToLower() == "true" || val.Trim() == "1");
  }

  public static string RectToStr(Rectangle rect)
  {
    return string.Format("{0},{1},{2},{3}", new object[]
    {
      rect.X,
      rect.Y,
      rect.Width,
      rect.Height
    });
  }

  public static Rectangle StrToRect(string str)
  {
    // Empty entries are dropped, so "10,,20,30,40" still parses as four parts; any other count
    // gives Rectangle.Empty and non-numeric parts give 0.
    string[] array = str.Split(new char[]
    {
      ','
    }, StringSplitOptions.RemoveEmptyEntries);
    if (array.Length == 4)
    {
      return new Rectangle(Convert.StrToInt(array[0]), Convert.StrToInt(array[1]), Convert.StrToInt(array[2]), Convert.StrToInt(array[3]));
    }
    return Rectangle.Empty;
  }

  public static string SizeToStr(Size size)
  {
    return string.Format("{0},{1}", size.Width, size.Height);
  }

  public static Size StrToSize(string str)
  {
    string[] array = str.Split(new char[]
    {
      ','
    }, StringSplitOptions.RemoveEmptyEntries);
    if (array.Length == 2)
    {
      return new Size(Convert.StrToInt(array[0]), Convert.StrToInt(array[1]));
    }
    return Size.Empty;
  }

  public static string SingleToString(float val)
  {
    // Uses the current culture, matching the culture StrToSingle parses with.
    return val.ToString();
  }

  public static string PointToStr(Point point)
  {
    return string.Format("{0},{1}", point.X, point.Y);
  }

  public static Point StrToPoint(string str)
  {
    string[] array = str.Split(new char[]
    {
      ','
    }, StringSplitOptions.RemoveEmptyEntries);
    if (array.Length == 2)
    {
      return new Point(Convert.StrToInt(array[0]), Convert.StrToInt(array[1]));
    }
    return Point.Empty;
  }

  public static string RemoveBrackets(string str)
  {
    if (str.LastIndexOf("(") != -1)
    {
      // Cuts at the last "(" and also drops the character before it, for text like "Game
      // (Europe)": "(" sits at index 5, giving Substring(0, 4), "Game". A "(" at index 0 gives an
      // empty string.
      return str.Substring(0, Math.Max(0, str.LastIndexOf("(") - 1));
    }
    return str;
  }

  public static string RemoveInvalidPathChars(string path)
  {
    // Only the file name part is stripped; the directory part is recombined unchanged.
    string directoryName = Path.GetDirectoryName(path);
    string fileName = Path.GetFileName(path);
    foreach (char c in Path.GetInvalidFileNameChars())
    {
      fileName = fileName.Replace(c.ToString(), "");
    }
    return Path.Combine(directoryName, fileName);
  }

  public static string Replace(string original, string pattern, string replacement, StringComparison comparisonType)
  {
    return Convert.Replace(original, pattern, replacement, comparisonType, -1);
  }

  public static string Replace(string original, string pattern, string replacement, StringComparison comparisonType, int stringBuilderInitialSize)
  {
    if (original == null)
    {
      return null;
    }
    // An empty pattern would match at every position and never advance, so the input is returned
    // as is.
    if (string.IsNullOrEmpty(pattern))
    {
      return original;
    }
    int num = 0;
    int length = pattern.Length;
    int num2 = original.IndexOf(pattern, comparisonType);
    // A negative size means no hint was given, so capacity becomes the input length capped at
    // 4096.
    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder((stringBuilderInitialSize < 0) ? Math.Min(4096, original.Length) : stringBuilderInitialSize);
    // Example: "aXbxc", pattern "x", "-", OrdinalIgnoreCase: matches at 1 and 3 copy "a-b-", then
    // the tail "c" gives "a-b-c".
    while (num2 >= 0)
    {
      stringBuilder.Append(original, num, num2 - num);
      stringBuilder.Append(replacement);
      num = num2 + length;
      num2 = original.IndexOf(pattern, num, comparisonType);
    }
    stringBuilder.Append(original, num, original.Length - num);
    return stringBuilder.ToString();
  }

  public static string GetMyVideoFolder()
  {
    Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
    // CreateSubKey opens the key for writing and creates it when absent; it is closed once read.
    currentUser = currentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders");
    // Used when the "My Video" value is missing from the Shell Folders key.
    string defaultValue = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Videos");
    string folder = (string)currentUser.GetValue("My Video", defaultValue);
    currentUser.Close();
    return folder;
  }

  public static Microsoft.Win32.RegistryKey GetRegistryKey(string registryKey, string subKey, bool writeable)
  {
    Microsoft.Win32.RegistryKey result = null;
    // Hive names match case-insensitively; an unknown name, or a subkey OpenSubKey cannot find,
    // returns null. The caller must close a returned key.
    switch (registryKey.ToLower())
    {
    case "classesroot":
      result = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(subKey, writeable);
      break;
    case "currentconfig":
      result = Microsoft.Win32.Registry.CurrentConfig.OpenSubKey(subKey, writeable);
      break;
    case "currentuser":
      result = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKey, writeable);
      break;
    case "dyndata":
      result = Microsoft.Win32.Registry.DynData.OpenSubKey(subKey, writeable);
      break;
    case "localmachine":
      result = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey, writeable);
      break;
    case "performancedata":
      result = Microsoft.Win32.Registry.PerformanceData.OpenSubKey(subKey, writeable);
      break;
    case "users":
      result = Microsoft.Win32.Registry.Users.OpenSubKey(subKey, writeable);
      break;
    }
    return result;
  }

  public static string ReadRegistryValue(string registryKey, string subKey, string name)
  {
    Microsoft.Win32.RegistryKey registryKey2 = Convert.GetRegistryKey(registryKey, subKey, false);
    if (registryKey2 == null)
    {
      return null;
    }
    // A missing value gives null; a value that is not a string makes this cast throw.
    string result = (string)registryKey2.GetValue(name);
    registryKey2.Close();
    return result;
  }

  public static void WriteRegistryValue(string registryKey, string subKey, string name, string value)
  {
    Microsoft.Win32.RegistryKey registryKey2 = Convert.GetRegistryKey(registryKey, subKey, true);
    // Does nothing when the hive name is unknown or the subkey is absent; subkeys are never
    // created here.
    if (registryKey2 == null)
    {
      return;
    }
    registryKey2.SetValue(name, value);
    registryKey2.Close();
  }

  /// <summary>
  /// Cache flags for IsRunningWine, shared across all instances.
  /// </summary>
  private static bool m_wineChecked = false;

  private static bool m_wineRunning = false;
}
namespace SetupWizard
{
  /// <summary>
  /// Emulator sort type
  /// </summary>
  public enum EmuSortType
  {
    /// <summary>
    /// First member, so it is the value 0 and the default for an unset field.
    /// </summary>
    Name,
    System,
    Category,
    Emulator,
  }

  /// <summary>
  /// All wizard modes
  /// </summary>
  public enum WizardModes
  {
    /// <summary>
    /// First member, so it is the value 0 and the default for an unset field.
    /// </summary>
    Basic,
    Advanced,
    Custom,
    Search,
  }
}
