using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using Teleport.Exceptions;
using Teleport.Classification.Groups;
using Teleport.Models;
using Teleport.Models.Ratings;
using Teleport.Local;

namespace Teleport.Classification
{
    public static class Classifier
    {
        /// <summary>
        /// Runs once when Classifier is first used and blocks on the download/parse; if that
        /// throws, the first access fails with a TypeInitializationException.
        /// </summary>
        static readonly JsonDocument flatpaks = FPHandler.GetFlatpaks().Result;

        /// <summary>
        /// An async method to classify a single given program by it's compatibility status
        /// </summary>
        public static async Task<CompatibilityPair> ClassifyAsync(string progName)
        {
            ProtonRating? protonRating = null;
            WineRating? wineRating = null;

            StatusType status;

            // Checks run in order and the first match decides the status, so reordering branches
            // changes results for programs that several sources recognise.
            if (Natives.IsCommonPackage(progName))
            {
                status = StatusType.NATIVE;
            }
            else if (await Natives.IsFlatpakAvailable(progName, flatpaks))
            {
                status = StatusType.FLATPAK;
            }
            else if (await Natives.IsExhaustivelyNativeChecked(progName))
            {
                //! This additional check needs to be done since sites like linuxlinks do not list all apps and their platform support
                status = StatusType.NATIVE;
            }
            // PROTON
            else if (ProtonIdentificationService.IsSteamGame(progName).Result)
            {
                status = StatusType.PROTON;
                // A direct Proton match takes precedence; GetProtonStatus is only the fallback.
                ProtonRating? directMatch = await ProtonIdentificationService.GetDirect(progName);
                if (directMatch != null)
                {
                    protonRating = directMatch;
                }
                else
                {
                    protonRating = ProtonIdentificationService.GetProtonStatus(progName);
                }
            }
            else if (await Natives.IsPackageAvailable(progName))
            {
                //! Native check has to go absoultely last since some apps will be found because the windows shortcuts point to files in the linux filesystem
                status = StatusType.NATIVE;
            }
            else if (VSTs.IsVstInstalled(progName))
            {
                status = StatusType.YABRIDGE;
            }
            else
            {
                //* Finally check if Wine compatible
                string gradeTier = await WineHandler.GetWineCompatibility(progName);

                // A "vst" grade from the Wine lookup routes the program to yabridge, and no Wine
                // rating is attached.
                if (gradeTier == "vst")
                {
                    status = StatusType.YABRIDGE;
                }
                else
                {
                    status = StatusType.WINE;

                    wineRating = await WineHandler.BindCompatToRating(gradeTier);
                }
            }

            var comp = new CompatibilityPair
            {
                Name = progName,
                State = new Status(status)
            };

            // At most one rating is set, since only the Proton and Wine branches assign them.
            if (protonRating != null)
            {
                comp.State.ProtonRating = protonRating;
            }
            if (wineRating != null)
            {
                comp.State.WineRating = wineRating;
            }

            return comp;
        }

        /// <summary>
        /// Method that concurrently gets compatibility from many sources for a list of application names
        /// </summary>
        /// <param name="progNames">List of .exe program names</param>
        /// <returns>A map of every program name and its compatibility status</returns> 
        public static async Task<CompatibilityMap> ClassifyAllProgramsAsync(List<string> progNames)
        {
            // With cached results enabled, progNames is ignored entirely and the saved map is
            // returned.
            if (Constants.UseCached)
                return CacheService.ReadSavedMap();

            CompatibilityMap map = new();
            List<Task<CompatibilityPair?>> tasks = [];

            foreach (string progName in progNames)
            {
                // Each program is classified on the thread pool. A failure is logged and becomes
                // null, so one bad program does not fail Task.WhenAll.
                tasks.Add(Task.Run<CompatibilityPair?>(async () =>
                {
                    try
                    {
                        return await ClassifyAsync(progName);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("Problem during overall program classification", ex);
                        return null;
                    }
                }));
            }

            CompatibilityPair?[] results = await Task.WhenAll(tasks);

            // OfType drops the nulls, so programs whose classification threw are absent from the
            // map.
            foreach (CompatibilityPair res in results.OfType<CompatibilityPair>())
            {
                //* Capitalize 1st letter handling
                if (res.Name.Length > 0)
                    res.Name = res.Name[0..1].ToUpper() + res.Name[1..];
                map.Add(res);
            }

            if (!Constants.UseCached)
            {
                // Setting the flag makes later calls in this process return the saved map instead
                // of reclassifying.
                CacheService.SaveCompatMap(map);
                Constants.UseCached = true;
            }

            return map;
        }
    }
}
