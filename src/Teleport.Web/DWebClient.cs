/*
 * Fetches web content through one HttpClient shared by every instance. DownloadFile streams the
 * body to a ".part" file and renames it only after the whole copy. A failed request therefore
 * leaves at most the partial file. Get returns the body as text, or an empty string on any
 * failure.
 */
namespace Teleport.Web;

public sealed class DWebClient
{
    private static readonly HttpClient httpClient = new();

    public async Task DownloadFile(string url, string destinationPath)
    {
        using var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();

        await using var fileStream = File.Create(destinationPath + ".part");
        await response.Content.CopyToAsync(fileStream);
        // The stream is closed here because the await using would only dispose it after the Move,
        // and the file must not be open when it is renamed.
        fileStream.Close();
        File.Move(destinationPath + ".part", destinationPath);
    }

    public async Task<string> Get(string url, bool logErrors)
    {
        try
        {
            using var response = await httpClient.GetAsync(url);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
        catch (Exception e)
        {
            // Errors are logged only when the caller asks; the empty string is returned either
            // way.
            if (logErrors)
                Exceptions.Logger.LogError($"Request to {url} failed", e);
            return string.Empty;
        }
    }
}
