/*
 * Fixed, read-only settings for fetching and unpacking a report archive and naming its JSON
 * output.
 */
namespace Teleport.Classification.Groups
{
    internal static class ProtonData
    {
        internal static string ProtonReportDataURL { get; } = "https://github.com/report-mirror/protondb-data/raw/master/reports/reports_mar1_2025.tar.gz";
        /// <summary>
        /// Path.Combine adds nothing after the underscore, so this is a name prefix inside the temp
        /// folder.
        /// </summary>
        internal static string PDBTempDirectory { get; } = Path.Combine(Path.GetTempPath(), "pdb_temp_");
        internal static string TargetArchiveName { get; } = "reports_mar1_2025.tar.gz";
        internal static string PIIRemovedJSON { get; } = "reports_piiremoved.json";
    }
}
