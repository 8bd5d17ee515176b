/*
 * Builds the list of installed software names that the rest of the program classifies. Names come
 * first from Start Menu shortcuts through StartRetriever, then from DisplayName values under
 * several uninstall and installer registry keys in the local machine hive, filtered against the
 * Constants keyword lists. Each name then passes through the Exceptionals and Texts clean-ups. A
 * hash of the final list decides whether Constants.UseCached is set or a new hash is stored.
 */
using Microsoft.Win32;
using Teleport.Classification;
using Teleport.Exceptions;
using Teleport.Filters;
using Teleport.Local;

namespace Teleport.Finders
{
   public static class Grabber
   {
      public static List<string> GetInstalledSoftware()
      {
         string[] regPaths =
         [
               @"Software\Microsoft\Windows\CurrentVersion\Uninstall",
               @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
               @"Software\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products",
               @"Software\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-21-*\Products"
         ];
         var rawSoftwareNames = new List<string>();
         // Removes duplicate registry names after cleaning, so keys with the same cleaned name add
         // one entry; Start Menu names are not in this set.
         var seenDisplayNames = new HashSet<string>();
         rawSoftwareNames.AddRange(StartRetriever.Traverse());
         foreach (string regPath in regPaths)
         {
            using RegistryKey? key = Registry.LocalMachine.OpenSubKey(regPath);
            if (key == null) continue;
            foreach (string subKeyName in key.GetSubKeyNames())
            {
               if (subKeyName == null) continue;
               using RegistryKey? subKey = key.OpenSubKey(subKeyName);
               if (subKey == null) continue;
               object? displayNameObj = subKey.GetValue("DisplayName");
               if (displayNameObj is not string displayName) continue;
               displayName = Texts.RemoveBrackets(Texts.RemoveNonAscii(displayName));
               // A name is kept only when no excluded keyword or exception term is found (ignoring
               // case) and it has not been seen before; seenDisplayNames.Add runs last, so
               // rejected names are not recorded.
               if (!Constants.ExcludedFromInitialSearch.Any(keyword => 
               displayName.Contains(keyword, StringComparison.CurrentCultureIgnoreCase) ||
                     Constants.Exceptions.Any(exception => displayName.Contains(exception, StringComparison.CurrentCultureIgnoreCase)))
                     && seenDisplayNames.Add(displayName))
               {
                  rawSoftwareNames.Add(displayName);
               }
            }
         }

         var softwareNames = new List<string>();

         foreach (var rawSoftwareName in rawSoftwareNames)
         {

            // Clean-ups run innermost first; e.g. "Python 3.11.4 (64-bit)" becomes "Python 3.11"
            // at PurgePython and passes through the remaining steps unchanged.
            var workingSoftwareName = Texts.RemoveBrackets(
                                        Texts.RemoveNonAscii(
                                           Exceptionals.PurgeQtVersion(
                                              Exceptionals.PurgeUninstaller(
                                                 Exceptionals.PurgePython(rawSoftwareName))))).Trim();

            // An exact lowercase match against Constants.Exceptions, unlike the substring tests
            // above; double spaces left by earlier removals are reduced to one.
            if (!Constants.Exceptions.Contains(workingSoftwareName.ToLower()))
               softwareNames.Add(workingSoftwareName.Replace("  ", " "));
         }

         // A second, case-sensitive exclusion pass that also covers Start Menu names; Distinct
         // then removes duplicates that cleaning created.
         softwareNames = [.. Texts.RemoveEntriesContainingSubstrings(softwareNames, [.. Constants.ExcludedFromInitialSearch]).Distinct()];

         // The hash depends on both the names and their order; a match sets the global cache flag,
         // otherwise the new hash replaces the stored one.
         if (CacheService.VerifyInstalledSoftwareHash(softwareNames))
            Constants.UseCached = true;
         else
            CacheService.StoreHash(softwareNames);

         return softwareNames;
      }
   }
}
