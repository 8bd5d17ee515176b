/*
 * Looks up an application's WineHQ compatibility by web search, fetching the first WineHQ result
 * and scanning its text. GetWineCompatibility returns "vst", a lowercase rating word or a
 * not-found message, and BindCompatToRating maps that string onto WineRating.
 */
using Teleport.Models.Ratings;
using Teleport.Web;

namespace Teleport.Classification.Groups
{
    internal static class WineHandler
    {
        private static readonly DWebClient client = new();
        internal static async Task<string> GetWineCompatibility(string appName)
        {
            SearchResult? results = await Searcher.SearchAsync($"{appName} winehq");
            // Find the page with a link that contains "winehq"
            if (results.Pages != null)
            {
                string? Url = results.Pages
                    .FirstOrDefault(page => page.Link.Contains("winehq", StringComparison.CurrentCultureIgnoreCase))
                    ?.Link;

                // Only links containing "objectManager" are fetched; any other WineHQ link falls
                // through to the not-found result.
                if (!string.IsNullOrEmpty(Url) && Url.Contains("objectManager"))
                {
                    string? response = await client.Get(Url, true);

                    if (!string.IsNullOrEmpty(response))
                    {
                        // Lowercasing lets the plain Contains checks below match the lowercase
                        // rating words whatever their case on the page.
                        response = response.ToLower();
                        string[] appGroupRatings = ["platinum", "gold", "silver", "bronze", "garbage"];
                        // Plugin sites are checked first, so a page naming one returns "vst" even
                        // if it also names a rating.
                        foreach (string site in Constants.VstSites)
                        {
                            if (response.Contains(site))
                            {
                                return "vst";
                            }
                        }
                        // The first word found in this order wins, so a page containing both
                        // "gold" and "bronze" yields "gold".
                        foreach (string rating in appGroupRatings)
                        {
                            if (response.Contains(rating))
                            {
                                return rating;
                            }
                        }
                    }
                }
            }

            return "WineHQ rating not found";
        }

        /// <summary>
        /// The match is exact and case-sensitive; "vst" and the not-found message both map to None.
        /// </summary>
        internal static Task<WineRating> BindCompatToRating(string compatLevel)
        {
            switch (compatLevel)
            {
                case "platinum":
                    return Task.FromResult(WineRating.Platinum);
                case "gold":
                    return Task.FromResult(WineRating.Gold);
                case "silver":
                    return Task.FromResult(WineRating.Silver);
                case "bronze":
                    return Task.FromResult(WineRating.Bronze);
                case "garbage":
                    return Task.FromResult(WineRating.Garbage);
                default:
                    return Task.FromResult(WineRating.None);
            }
        }
    }
}
