// Stand-in for the Windows registry off Windows. Registry.LocalMachine (HKLM) is read from a Wine
// prefix's system.reg (WINEPREFIX, default ~/.wine); only string values are read, and only the
// members that Teleport's Grabber calls are here.
using System.Text;

namespace Microsoft.Win32
{
    internal static class Registry
    {
        /// <summary>
        /// Each read parses system.reg again into a fresh key tree, and a missing file gives an
        /// empty key, whereas the real member is one fixed key over the live registry.
        /// </summary>
        internal static RegistryKey LocalMachine => RegistryKey.Load(Path.Combine(
            Environment.GetEnvironmentVariable("WINEPREFIX") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".wine"),
            "system.reg"));
    }

    internal sealed class RegistryKey : IDisposable
    {
        private readonly Dictionary<string, RegistryKey> subKeys = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> values = new(StringComparer.OrdinalIgnoreCase);

        // [Software\\Microsoft\\...\\7-Zip] 1700000000 opens a key; "DisplayName"="7-Zip" sets a string value in it.
        internal static RegistryKey Load(string systemReg)
        {
            var root = new RegistryKey();
            if (!File.Exists(systemReg))
                return root;

            RegistryKey? current = null;
            foreach (string line in File.ReadLines(systemReg))
            {
                if (line.StartsWith('[') && line.LastIndexOf(']') > 0)
                {
                    current = root;
                    foreach (string name in Unescape(line[1..line.LastIndexOf(']')]).Split('\\', StringSplitOptions.RemoveEmptyEntries))
                        current = current.subKeys.TryGetValue(name, out var subKey) ? subKey : current.subKeys[name] = new RegistryKey();
                }
                else if (current != null && line.StartsWith('"'))
                {
                    int nameEnd = ClosingQuote(line, 1);
                    // Only quoted string values are kept, so GetValue gives null for dword and
                    // other typed values, which the real registry returns.
                    if (nameEnd > 0 && line.AsSpan(nameEnd + 1).StartsWith("=\"") && ClosingQuote(line, nameEnd + 3) is int valueEnd and > 0)
                        current.values[Unescape(line[1..nameEnd])] = Unescape(line[(nameEnd + 3)..valueEnd]);
                }
            }
            return root;
        }

        public RegistryKey? OpenSubKey(string name)
        {
            RegistryKey? key = this;
            foreach (string part in name.Split('\\', StringSplitOptions.RemoveEmptyEntries))
                key = key?.subKeys.GetValueOrDefault(part);
            return key;
        }

        public string[] GetSubKeyNames() => [.. subKeys.Keys];

        public object? GetValue(string name) => values.GetValueOrDefault(name);

        public void Dispose()
        {
        }

        private static int ClosingQuote(string line, int start)
        {
            for (int i = start; i < line.Length; i++)
            {
                if (line[i] == '\\')
                    i++;
                else if (line[i] == '"')
                    return i;
            }
            return -1;
        }

        private static string Unescape(string text)
        {
            var builder = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
                builder.Append(text[i] == '\\' && i + 1 < text.Length ? text[++i] : text[i]);
            return builder.ToString();
        }
    }
}
