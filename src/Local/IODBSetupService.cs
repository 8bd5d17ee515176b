/*
 * Fetches report data and unpacks it into the temp directory. After the cache and flatpak calls,
 * Go makes sure the directory exists. It downloads the archive only if it is not already on disk,
 * and extracts it only if the report JSON is absent, so later runs reuse earlier files.
 */
using System.Text;
using System.Net.Http;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using Teleport.Classification.Groups;

namespace Teleport.Local
{
   public static class IODBSetupService
   {
      private static readonly HttpClient _httpClient = new();
      private static readonly string _pathOfReportArchive = Path.Combine(ProtonData.PDBTempDirectory, ProtonData.TargetArchiveName);
      private static readonly string _reportJsonPath = Path.Combine(ProtonData.PDBTempDirectory, ProtonData.PIIRemovedJSON);
      public static async Task Go()
      {
         CacheService.CheckForAndFixCorruption();
         await FPHandler.GetFlatpaks();
         Directory.CreateDirectory(ProtonData.PDBTempDirectory);
         if (!File.Exists(_pathOfReportArchive))
            await DownloadFile(ProtonData.ProtonReportDataURL, _pathOfReportArchive);
         if (!File.Exists(_reportJsonPath))
            await ExtractTarGzAsync(_pathOfReportArchive, ProtonData.PDBTempDirectory);
      }

      private static async Task DownloadFile(string url, string destinationPath)
      {
         // Returns once headers arrive, so the body streams to disk instead of being buffered
         // whole in memory; a non-success status throws before any file is created.
         using var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
         response.EnsureSuccessStatusCode();

         // Writing under a .part name and renaming only after the copy finishes means an
         // interrupted download never leaves a file at the final path for the existence check in
         // Go to accept.
         await using var fileStream = File.Create(destinationPath + ".part");
         await using var httpStream = await response.Content.ReadAsStreamAsync();
         await httpStream.CopyToAsync(fileStream);
         fileStream.Close();
         File.Move(destinationPath + ".part", destinationPath);
      }

      private static async Task ExtractTarGzAsync(string tarGzPath, string destination)
      {
         await using FileStream inStream = File.OpenRead(tarGzPath);
         await using GZipInputStream gzipStream = new(inStream);
         using TarArchive archive = TarArchive.CreateInputTarArchive(gzipStream, Encoding.UTF8);
         archive.ExtractContents(destination);
      }
   }
}
