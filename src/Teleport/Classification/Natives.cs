/*
 * Decides whether a program name has a Linux counterpart through independent checks: a local list
 * of common names, a Debian package search, a match against a flatpak JSON listing, and a web
 * search with a fallback fetch of the program's .com site. The network checks share one static
 * DWebClient. Failures are logged and yield false, except that an error from Searcher.SearchAsync
 * is not caught.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using AngleSharp.Common;
using Teleport.Filters;
using Teleport.Web;
using Teleport.Exceptions;

namespace Teleport.Classification
{
    internal static class Natives
    {
        /// <summary>
        /// One client is shared by every request this class makes.
        /// </summary>
        static readonly DWebClient client = new();

        internal static async Task<bool> IsPackageAvailable(string packageName)
        {
            packageName = packageName.Trim();

            // Only the first space-separated word is kept, lowercased and URL-escaped; for
            // example, "Visual Studio Code" becomes "visual".
            packageName = Uri.EscapeDataString(packageName.ToLower().Split(' ')[0]).Replace(" ", "+");

            string responseDeb = String.Empty;

            try
            {
                responseDeb = await client.Get("https://packages.debian.org/search?keywords=" + packageName, true);
            }
            catch (Exception e)
            {
                Logger.LogError($"Package availability check issue: {e.ToString()}");
            }

            // If the request threw, responseDeb is still empty, so the result is false.
            return responseDeb.Contains("Exact hits");
        }

        //* Keep local array of most common linux packages and check against it
        internal static bool IsCommonPackage(string packageName)
        {
            // The ?. turns a null from Texts.RemoveFirstWord into a plain non-match.
            return Constants.Common.Contains(packageName) || Constants.Common.Contains(Texts.RemoveFirstWord(packageName)?.Trim());
        }

        internal static Task<bool> IsFlatpakAvailable(string progName, JsonDocument flatpaks)
        {
            foreach (JsonElement element in flatpaks.RootElement.EnumerateArray())
            {
                string fpName = element.GetProperty("name").GetString();

                // Split with an empty separator list splits on whitespace, so "Obsidian Notes"
                // gives "Obsidian". Names are compared case-sensitively with each element's name
                // property, which must exist, because GetProperty throws otherwise.
                string singleWord = progName.Split([])[0].Trim();

                if (fpName == singleWord || fpName == progName)
                {
                    return Task.FromResult(true);
                }
            }
            // Runs synchronously; the Task only lets callers await it.
            return Task.FromResult(false);
        }

        private static async Task<bool> IsMentionedAtAllForNative(string baseName)
        {
            string response;

            try
            {
                response = await client.Get("https://" + Texts.RemoveAllButFirstWord(baseName) + ".com", false);
            }
            catch (Exception e)
            {
                //! Errors are handled in call above so just return false since we did not fail to handle the exception
                Logger.LogError("Issue checking for native mentions", e);

                return false;
            }

            return response.Contains("linux", StringComparison.CurrentCultureIgnoreCase);
        }

        internal static async Task<bool> IsExhaustivelyNativeChecked(string progName)
        {
            // The call sits outside the try, so an exception from the search reaches the caller
            // instead of becoming false.
            SearchResult res = await Searcher.SearchAsync(progName ?? "");

            try
            {
                if (res.Pages != null)
                {
                    // Only the first page is inspected.
                    PageResult firstResult = res.Pages.GetItemByIndex(0);
                    if (firstResult.Text != null && firstResult.Text.Contains("linux", StringComparison.CurrentCultureIgnoreCase))
                    {
                        return true;
                    }
                }

                // Reached when there are no pages or the first page's text does not contain
                // "linux" in any case.
                return await IsMentionedAtAllForNative(progName);
            }
            catch (Exception e)
            {
                Logger.LogError("Problem in native check", e);
                return false;
            }
        }
    }
}
