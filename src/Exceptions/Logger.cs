/*
 * Collects error and info messages in two process-wide static lists and prints them together only
 * when asked. Callers anywhere in the program add entries through LogError, LogVerboseError or
 * LogInfo, and nothing is written out until ShowAllErrors. That method first drops duplicate
 * entries, then prints infos before errors and marks in red the errors that mention "error in
 * main".
 */
namespace Teleport.Exceptions
{
   public static class Logger
   {
      /// <summary>
      /// Every caller shares these lists, and entries stay in the order they were added until
      /// ShowAllErrors removes duplicates.
      /// </summary>
      private static List<string> Errors = [];
      private static List<string> Infos = [];

      /// <summary>
      /// Builds "prepend: message" when an exception is given, then adds extraData on a new line if
      /// it is non-empty; e.g. ("Load failed", an exception with message "denied", "path=x") stores
      /// "Load failed: denied\npath=x".
      /// </summary>
      public static void LogError(string prepend, Exception? e = null, string extraData = "")
      {
         string exceptionMessage = string.Empty;
         if (e != null)
            exceptionMessage = $": {e.Message}";
         string thisMessage = $"{prepend}{exceptionMessage}";
         if (!string.IsNullOrEmpty(extraData))
            thisMessage += $"\n{extraData}";
         Errors.Add($"{thisMessage}");
      }

      public static void LogVerboseError(string code, string prepend, Exception ex)
      {
         LogError(prepend, ex);
         // Prefix for the detail lines that follow, e.g. code "main" gives "MAININFO".
         string debugCode = code.ToUpper() + "INFO";
         if (ex.InnerException != null)
            LogError($"{debugCode} (InnerException): {ex.InnerException.Message}");
         LogError($"{debugCode} (Message): {ex.Message}");
         LogError($"{debugCode} (StackTrace): {ex.StackTrace}");
         LogError($"{debugCode} (Data): {ex.Data}");
         LogError($"{debugCode} (Source): {ex.Source}");
      }

      public static void LogInfo(string info)
      {
         Infos.Add(info);
      }

      public static void LogInfo(string info, Exception ex)
      {
         LogInfo($"{info}\nException message: {ex.Message}");
      }

      /// <summary>
      /// Returns the list objects themselves, not copies; once ShowAllErrors replaces the fields,
      /// lists returned earlier stop receiving new entries.
      /// </summary>
      public static (List<string>, List<string>) GetDebugInfo()
      {
         return (Errors, Infos);
      }

      private static void RemoveDuplicateEntries()
      {
         // Distinct keeps the first occurrence of each message in its original order, and each
         // field gets a new list.
         Infos = [.. Infos.Distinct()];
         Errors = [.. Errors.Distinct()];
      }

      public static void ShowAllErrors()
      {
         RemoveDuplicateEntries();
         Console.Clear();
         Console.WriteLine("There's a problem.");
         bool containsErrors = false;
         var reportPrompt = $"\n{new string('─', 50)}" +
            "\nReport the whole error message here: https://teleport-issues.example/issues";

         if (Infos.Count > 0)
         {
            Console.WriteLine("\n\nInfos:\n");
            foreach (string info in Infos)
               Console.WriteLine(info);
         }

         if (Errors.Count > 0)
         {
            Console.WriteLine("\n\nErrors:\n");
            foreach (string error in Errors)
            {
               string errorShown = error;
               // The match ignores case; such lines are wrapped in ANSI red and reset codes and
               // add a note below the report prompt.
               if (error.Contains("error in main", StringComparison.CurrentCultureIgnoreCase))
               {
                  errorShown = "\x1b[31m" + errorShown + "\x1b[0m";
                  containsErrors = true;
               }
               Console.WriteLine(errorShown);
            }
         }

         if (containsErrors)
            reportPrompt += "\nThe red text should be the title of the issue.";

         Console.WriteLine(reportPrompt);
      }
   }
}
