/*
 * Normalises raw software display names before they are classified. Exceptionals collapses a few
 * name families that carry versions or installer words, such as Python and Qt releases. Texts
 * holds general clean-ups: stripping non-ASCII characters, the first bracketed group and trailing
 * version numbers, filtering lists by substring and taking the first word. Every method returns a
 * new string or list and leaves its input untouched.
 */
using System.Text.RegularExpressions;
using Teleport.Models;

namespace Teleport.Filters
{
   public sealed partial class Exceptionals
   {
      [GeneratedRegex(@"Python \d+\.\d+")]
      private static partial Regex PythonRegistryRegex();

      [GeneratedRegex(@"^Qt \d+(\.\d+)*")]
      private static partial Regex QtVersionRegex();

      /// <summary>
      /// Reduces any name containing a "Python X.Y" run to that run alone, e.g. "Python 3.11.4
      /// (64-bit)" becomes "Python 3.11"; names without a match are only trimmed.
      /// </summary>
      public static string PurgePython(string pyEntry)
      {
         if (pyEntry.Contains("Python"))
         {
            var match = PythonRegistryRegex().Match(pyEntry);
            if (match.Success)
               return match.Value;
         }
         return pyEntry.Trim();
      }

      /// <summary>
      /// The presence test ignores case, but Replace matches the capitalised needle exactly;
      /// "Uninstaller" is chosen over "Uninstall" so that "Foo Uninstaller" becomes "Foo " rather
      /// than "Fooer ".
      /// </summary>
      public static string PurgeUninstaller(string entry)
      {
         if (entry.Contains("uninstall", StringComparison.CurrentCultureIgnoreCase))
         {
            var needle = "Uninstall";
            if (entry.Contains("uninstaller", StringComparison.CurrentCultureIgnoreCase))
               needle += "er";
            return entry.Replace(needle, "");
         }
         return entry;
      }

      public static string PurgeQtVersion(string qtEntry)
      {
         // Collapses names that start with "Qt" and a version, such as "Qt 6.5.2 (MSVC)", to plain
         // "Qt"; other names are only trimmed.
         if (qtEntry.StartsWith("Qt ") && QtVersionRegex().Match(qtEntry).Success)
            return "Qt";

         return qtEntry.Trim();
      }
   }

   public static partial class Texts
   {
      /// <summary>
      /// Whitespace characters used to split names into words.
      /// </summary>
      private static readonly char[] separators = [' ', '\t', '\n', '\r'];

      /// <summary>
      /// Matches whitespace followed by a dotted number at the very end, so "Tool 2.1.3" becomes
      /// "Tool" while a number inside the name is kept.
      /// </summary>
      [GeneratedRegex(@"\s+\d+(\.\d+)*$")]
      private static partial Regex VersionRemovalRegex();
      public static string RemoveNonAscii(string input)
      {
         var builder = new System.Text.StringBuilder();

         foreach (var c in input)
            if (c < 128)
               builder.Append(c);

         return builder.ToString();
      }

      /// <summary>
      /// Removes only the first "(...)" pair and trims, e.g. "App (x64) (beta)" becomes "App
      /// (beta)"; an unclosed "(" leaves the input unchanged.
      /// </summary>
      public static string RemoveBrackets(string input)
      {
         int start = input.IndexOf('(');

         if (start != -1)
         {
            int end = input.IndexOf(')', start);

            if (end != -1)
               return input.Remove(start, end - start + 1).Trim();
         }

         return input;
      }

      /// <summary>
      /// Uses ordinal, case-sensitive Contains, so an entry is dropped when it holds any one of the
      /// substrings.
      /// </summary>
      public static List<string> RemoveEntriesContainingSubstrings(List<string> entries, List<string> substrings)
      {
         return entries.Where(entry => !substrings.Any(substring => entry.Contains(substring))).ToList();
      }

      /// <summary>
      /// Returns the first whitespace-separated word; for empty or all-whitespace input
      /// FirstOrDefault yields null.
      /// </summary>
      public static string RemoveFirstWord(string name)
      {
         return name.Split(separators, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()!;
      }

      public static string RemoveAllButFirstWord(string name)
      {
         string firstWord = name.Split(separators, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? string.Empty;

         return !string.IsNullOrEmpty(firstWord) ? firstWord.Trim() : string.Empty;
      }

      public static string RemoveVersionNumber(string name)
      {
         return VersionRemovalRegex().Replace(name, "");
      }
   }
}
