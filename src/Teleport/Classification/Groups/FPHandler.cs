/*
 * Downloads a JSON list of Flatpak apps into the user's application-data folder the first time it
 * is needed, then parses that cached file into a JsonDocument on every call. The returned document
 * is owned by the caller.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Teleport.Exceptions;
using Teleport.Local;

namespace Teleport.Classification.Groups
{
    internal static class FPHandler
    {
        private static readonly HttpClient httpClient = new HttpClient();
        private static readonly string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private static readonly string flathubJson = Path.Combine(appDataPath, "flatpaks.json");

        internal static async Task<JsonDocument> GetFlatpaks()
        {
            // The download happens only when the cached file is missing. An existing file is
            // reused as is, with no age check.
            if (!File.Exists(flathubJson))
            {
                using (var response = await httpClient.GetAsync("https://flatpak-list.example/flathub/refs/heads/main/flatpaks.json", HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();

                    using (var stream = await response.Content.ReadAsStreamAsync())
                    using (var fileStream = File.Create(flathubJson + ".part"))
                    {
                        await stream.CopyToAsync(fileStream);
                        fileStream.Close();
                    }
                    File.Move(flathubJson + ".part", flathubJson);
                }
            }

            using (var fileStreamRead = File.OpenRead(flathubJson))
            {
                // The read stream is disposed only after the awaited parse has finished.
                return await JsonDocument.ParseAsync(fileStreamRead);
            }
        }
    }
}
