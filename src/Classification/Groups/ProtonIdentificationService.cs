using System.Text.Json;
using System.Text.RegularExpressions;
using Teleport.Exceptions;
using Teleport.Models.Ratings;
using Teleport.Web;

namespace Teleport.Classification.Groups
{
    internal static partial class ProtonIdentificationService
    {
        /// <summary>
        /// Set in the static constructor before any download or extraction uses it.
        /// </summary>
        private static readonly string pathOfReportArchive = string.Empty;
        private static string pathOfJson;
        private static readonly DWebClient client = new DWebClient();
        private static JsonDocument? pdb;
        private static readonly List<string> negativeYes = [ // count how many positives are detected here to obtain a positive verdict 
            "performanceFaults",
            "significantBugs",
            "inputFaults",
            "stabilityFaults",
            "windowingFaults",
            "graphicalFaults",
            "isImpactedByAntiCheat",
            "saveGameFaults",
        ];

        private static readonly List<string> positiveYes = [// count how many positives are detected here to obtain a negative result, required because of the nature of a criterion such as "verdict": "no"
            "installs",
            "batteryPerformance",
            "opens",
            "startsPlay",
            "verdict",
        ];

        /// <summary>
        /// This runs on first use of the class and blocks on the download and extraction. Each of
        /// the five attempts extracts only if the archive is on disk and stops once the JSON file
        /// exists.
        /// </summary>
        static ProtonIdentificationService()
        {
            // SetJson later replaces this with the first *.json file found in the temp directory.
            pathOfJson = Path.Combine(ProtonData.PDBTempDirectory, ProtonData.PIIRemovedJSON);
            pdb = null; // sets static pdb to null as a failsafe 
            pathOfReportArchive = Path.Combine(ProtonData.PDBTempDirectory, ProtonData.TargetArchiveName);
            DownloadProtonReport().Wait();
            int attempts = 0;
            const int maxAttempts = 5;
            while (attempts < maxAttempts)
            {
                if (Path.Exists(pathOfReportArchive))
                {
                    ExtractAndSetReport().Wait(); // Exit if JSON exists.
                    if (Path.Exists(pathOfJson))
                    {
                        Logger.LogInfo("Proton ID Service: JSON exists");
                        return;
                    }
                }
                attempts++;
            }
        }

        internal static async Task DownloadProtonReport()
        {
            if (!Directory.Exists(ProtonData.PDBTempDirectory))
            {
                Directory.CreateDirectory(ProtonData.PDBTempDirectory);
            }

            // An archive already on disk is never downloaded again.
            if (!File.Exists(pathOfReportArchive))
            {
                await client.DownloadFile(ProtonData.ProtonReportDataURL, pathOfReportArchive);
            }
        }

        private static void SetJson()
        {
            // Only the top level of the temp directory is searched. With no JSON file, pdb and
            // pathOfJson stay as they were.
            string[] jsonFilePaths = Directory.GetFiles(ProtonData.PDBTempDirectory, "*.json", SearchOption.TopDirectoryOnly);

            if (jsonFilePaths.Length > 0)
            {
                pathOfJson = jsonFilePaths[0];

                // Open file with shared read access to prevent locking issues
                using (var stream = new FileStream(pathOfJson, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.SequentialScan))
                {
                    pdb = JsonDocument.Parse(stream);
                }
            }
        }

        /// <summary>
        /// Extract the .tar.gz file from the protondb-data repository
        /// </summary>
        internal static async Task ExtractAndSetReport()
        {
            if (pathOfJson != string.Empty)
            {
                SetJson();
            }

            if (File.Exists(pathOfReportArchive))
            {
                // Extraction is skipped when the JSON file already exists, so an existing file is
                // reused rather than refreshed.
                if (!File.Exists(pathOfJson))
                {
                    using (Stream stream = File.OpenRead(pathOfReportArchive))
                    using (Stream gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(stream))
                    {
                        var tarArchive = ICSharpCode.SharpZipLib.Tar.TarArchive.CreateInputTarArchive(gzipStream, System.Text.Encoding.UTF8);
                        tarArchive.ExtractContents(ProtonData.PDBTempDirectory);
                    }
                }
                SetJson();
                return;
            }
            else
            {
                // After downloading, the call repeats so the extraction branch runs once the
                // archive is present.
                await DownloadProtonReport();
                await ExtractAndSetReport();
            }
        }

        /// <summary>
        /// Gets the status of a Proton Game from processing the ProtonDB-Data JSON file
        /// </summary>
        /// <param name="gameTitle"> The title of the game to get the rating of </param>
        /// <returns></returns>
        internal static ProtonRating GetProtonStatus(string gameTitle)
        {
            int score = 0;
            try
            {
                if (pdb == null)
                {
                    SetJson();
                }
                // This only logs. If the root is not an array, or pdb is still null, the next line
                // throws and the catch leaves the result at RateFromScore(score).
                if (pdb?.RootElement.ValueKind != JsonValueKind.Array)
                {
                    Logger.LogError("Issue getting ProtonDB status: The root element is not an array");
                }
                foreach (JsonElement element in pdb!.RootElement.EnumerateArray())
                {
                    // Titles must match exactly, including case.
                    if (element.TryGetProperty("app", out JsonElement appElement) &&
                        appElement.TryGetProperty("title", out JsonElement titleElement) &&
                        titleElement.GetString() == gameTitle)
                    {
                        if (element.TryGetProperty("responses", out JsonElement responses))
                        {
                            // A missing property leaves a default element whose ValueKind is
                            // Undefined, so it neither scores nor counts towards the five below.
                            responses.TryGetProperty("installs", out JsonElement installs);
                            responses.TryGetProperty("opens", out JsonElement opens);
                            responses.TryGetProperty("startsPlay", out JsonElement startsPlay);
                            responses.TryGetProperty("verdict", out JsonElement verdict);
                            responses.TryGetProperty("performanceFaults", out JsonElement perfFaults);
                            responses.TryGetProperty("significantBugs", out JsonElement significantBugs);
                            responses.TryGetProperty("inputFaults", out JsonElement inputFaults);
                            responses.TryGetProperty("stabilityFaults", out JsonElement stabilityFaults);
                            responses.TryGetProperty("windowingFaults", out JsonElement windowingFaults);
                            responses.TryGetProperty("graphicalFaults", out JsonElement graphicalFaults);
                            responses.TryGetProperty("isImpactedByAntiCheat", out JsonElement antiCheat);
                            responses.TryGetProperty("saveGameFaults", out JsonElement saveGameFaults);
                            score = GetScore(new Dictionary<string, JsonElement>
                            {
                                { "installs", installs },
                                { "opens", opens },
                                { "startsPlay", startsPlay },
                                { "verdict", verdict },
                                { "performanceFaults", perfFaults },
                                { "significantBugs", significantBugs },
                                { "inputFaults", inputFaults },
                                { "stabilityFaults", stabilityFaults },
                                { "windowingFaults", windowingFaults },
                                { "graphicalFaults", graphicalFaults },
                                { "isImpactedByAntiCheat", antiCheat },
                                { "saveGameFaults", saveGameFaults }
                            });
                            int scoreOfGameProperties = new List<JsonElement>
                            {
                                installs,
                                opens,
                                startsPlay,
                                verdict,
                                perfFaults,
                                significantBugs,
                                inputFaults,
                                stabilityFaults,
                                windowingFaults,
                                graphicalFaults,
                                antiCheat,
                                saveGameFaults
                            }.Count(element => element.ValueKind == JsonValueKind.String);

                            // Only the first matching report with at least five string answers
                            // decides the result; reports with fewer keep the loop going, so a
                            // later match overwrites score and the last one examined wins.
                            if (scoreOfGameProperties >= 5)
                            {
                                if (verdict.ValueKind != JsonValueKind.String)
                                {
                                    break;
                                }

                                // This check trims but is case-sensitive, unlike GetScore, and a
                                // "no" verdict returns Borked whatever the score.
                                if (verdict.GetString()?.Trim() == "no")
                                {
                                    return ProtonRating.Borked;
                                }

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError($"Error getting ProtonDB status: {e}");
            }
            return RateFromScore(score); // if the game doesn't exist, a score of 0 shall be returned, which defaults to Borked
        }

        private static ProtonRating RateFromScore(int score)
        {
            switch (score)
            {
                case > 10:
                    return ProtonRating.Platinum;
                case > 8:
                    return ProtonRating.Gold;
                case > 4:
                    return ProtonRating.Silver;
                case > 2:
                    return ProtonRating.Bronze;
                default:
                    return ProtonRating.Borked;
            }
        }

        /// <summary>
        /// Fetches score from given criteria, ensuring the syntax as a string, and conforming to the definitions provided in the static readonly string field declarations at the start of ProtonIdentificationService
        /// </summary>
        /// <param name="attributes"> A dictionary containing property names and values. Used for getting the score obtained </param>
        /// <returns></returns>
        private static int GetScore(Dictionary<string, JsonElement> attributes)
        {
            // Each key adds one point: keys in negativeYes when the value is "no", keys in
            // positiveYes when it is "yes". Case and surrounding spaces are ignored, and
            // non-string or absent values score nothing.
            int score = 0;
            foreach (string key in attributes.Keys)
            {
                if (attributes[key].ValueKind == JsonValueKind.String)
                {
                    var responseValue = attributes[key].GetString();
                    if (responseValue is not null)
                    {
                        string valueToScore = responseValue.ToLower().Trim();
                        if ((negativeYes.Contains(key) && valueToScore == "no")
                        || (positiveYes.Contains(key) && valueToScore == "yes"))
                        {
                            score++;
                        }

                    }
                }
            }
            return score;
        }

        /// <summary>
        /// When pdb is null this triggers extraction and still returns false, so only a later call
        /// can find the title. The Task is always already completed.
        /// </summary>
        internal static Task<bool> IsSteamGame(string progTitle)
        {
            if (pdb != null)
            {
                // We want to check whether a game is present on Proton. If it is present, we should return true. Otherwise, return false.
                foreach (JsonElement element in pdb.RootElement.EnumerateArray())
                {
                    if (element.TryGetProperty("app", out JsonElement appElement) &&
                        appElement.TryGetProperty("title", out JsonElement titleElement) &&
                        titleElement.GetString() == progTitle)
                    {
                        return Task.FromResult(true);
                    }
                }
            }
            else
            {
                Logger.LogError("Issue with PDB JSON, cannot be read for some reason. Extracting here anyway.");
                ExtractAndSetReport().Wait();
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Extracts the appId given the protondb URL: protondb.com/app/[appId about 99.99% of the time,
        /// But there are very few appIds for older games that will not work the same way.
        /// Returns string.Empty if nothing is found
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static string ExtractAppId(string url)
        {
            var match = ProtonAppIDRegex().Match(url);
            return match?.Groups[1].Value ?? string.Empty;
        }

        /// <summary>
        /// Uses a web search to find the game's ProtonDB page and get the app ID from its link
        /// </summary>
        /// <param name="gameTitle"> The title of the game to getID for </param> 
        /// <returns></returns>
        internal static async Task<string> GetID(string gameTitle)
        {
            var results = await Searcher.SearchAsync($"{gameTitle} protondb");
            string url = string.Empty;

            if (results?.Pages != null)
            {
                // Only the first result is looked at. An empty first link stops the search with
                // url left empty.
                foreach (var page in results.Pages)
                {
                    if (string.IsNullOrEmpty(page.Link))
                    {
                        break;
                    }

                    url = page.Link;
                    break; // Stop at the first non-empty link
                }
            }

            return ExtractAppId(url);
        }

        /// <summary>
        /// Gets the ProtonDB rating by requesting the report summary for the ID provided by the GetID method, then looking for the tier ProtonDB assigns the game
        /// </summary>
        /// <param name="gameTitle"> the title of the game to get the rating of from ProtonDB </param>
        /// <returns></returns>
        internal static async Task<ProtonRating?> GetDirect(string gameTitle)
        {
            string id = await GetID(gameTitle);
            // An empty id from GetID still sends a request.
            string? response = await client.Get($"https://www.protondb.com/api/v1/reports/summaries/{id}.json", true);
            if (String.IsNullOrEmpty(response))
            {
                return null;
            }
            var responseLower = response.ToLower();
            // Matching is by substring after lowercasing, so it needs exactly one space after the
            // colon. Tiers are tried from platinum down, and the first hit wins.
            if (responseLower.Contains("\"tier\": \"platinum\""))
            {
                return ProtonRating.Platinum;
            }
            else if (responseLower.Contains("\"tier\": \"gold\""))
            {
                return ProtonRating.Gold;
            }
            else if (responseLower.Contains("\"tier\": \"silver\""))
            {
                return ProtonRating.Silver;
            }
            else if (responseLower.Contains("\"tier\": \"bronze\""))
            {
                return ProtonRating.Bronze;
            }
            else if (responseLower.Contains("\"tier\": \"borked\""))
            {
                return ProtonRating.Borked;
            }
            // Null means no recognised tier was found, as opposed to Borked.
            return null;
        }

        [GeneratedRegex(@"app/(\d+)")]
        private static partial Regex ProtonAppIDRegex();
    }
}
