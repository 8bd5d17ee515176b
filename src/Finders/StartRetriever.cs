/*
 * Collects the names of Start Menu shortcuts whose targets are existing executables. Traverse
 * lists every .lnk file below the user's Start Menu folder and resolves each one through
 * ResolveShortcut, which parses the file with the Lnk library. The values returned are shortcut
 * file names without extension, not target paths.
 */
using Lnk;
using Teleport.Exceptions;

namespace Teleport.Finders
{
   public static class StartRetriever
   {
      public static List<string> Traverse()
      {
         var files = new List<string>();
         var seenFiles = new HashSet<string>();
         string[] paths;
         try
         {
            // Any failure to enumerate the folder is logged as info and returns an empty list
            // instead of throwing.
            paths = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "*.lnk", SearchOption.AllDirectories);
         }
         catch (Exception ex)
         {
            Logger.LogInfo("Skipping start menu entries", ex);
            return [];
         }

         foreach (var path in paths)
         {
            string filename = Path.GetFileNameWithoutExtension(path);
            // A name is marked seen only after its shortcut is accepted, so a later shortcut with
            // the same name is still tried if the first one failed.
            if (filename != null && !seenFiles.Contains(filename))
            {
               var resolved = ResolveShortcut(path);
               // The target must contain "exe" anywhere (ignoring case), must not mention
               // "uninstall", and must exist on disk.
               if (resolved != null && resolved.Contains("exe", StringComparison.CurrentCultureIgnoreCase) && 
                  !resolved.Contains("uninstall", StringComparison.CurrentCultureIgnoreCase) && 
                  !string.IsNullOrEmpty(resolved) && File.Exists(resolved))
               {
                  seenFiles.Add(filename);
                  files.Add(filename);
               }
            }
         }

         return files;
      }

      public static string ResolveShortcut(string shortcutPath)
      {
         var ret = string.Empty;
         try
         {
            var shortcutData = File.ReadAllBytes(shortcutPath);
            // Parses with code page 1252; any read or parse error is logged and leaves the empty
            // string as the result.
            var lnkFile = new LnkFile(shortcutData, shortcutPath, 1252);
            ret = lnkFile.LocalPath;
         }
         catch (Exception se)
         {
            Logger.LogError("Error resolving shortcut", se, "");
         }
         return ret;
      }
   }

}
