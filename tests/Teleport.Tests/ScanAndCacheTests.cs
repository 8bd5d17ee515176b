/*
 * Exercises the registry scan against a fake Wine prefix and the cache service's save, restore and
 * corruption check. Scan writes system.reg into a fresh temp folder, points WINEPREFIX at it for
 * one Grabber call and unsets it afterwards. The scan test expects the first run to store the
 * cache file and leave UseCached false, and a second scan of the same registry to set it true.
 */
using Teleport.Classification;
using Teleport.Finders;
using Teleport.Local;
using Teleport.Models;
using Teleport.Models.Ratings;

namespace Teleport.Tests;

public class ScanAndCacheTests
{
    /// <summary>
    /// Uninstall keys under both the plain and Wow6432Node views. They include names to clean, a
    /// driver, a non-string DisplayName, and 7-Zip listed twice, once with lowercase path parts.
    /// </summary>
    private const string SystemReg = """
        WINE REGISTRY Version 2
        ;; All keys relative to \\Machine

        [Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\7-Zip] 1733900000
        "DisplayName"="7-Zip 23.01 (x64)"
        "EstimatedSize"=dword:00001620
        [Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Python] 1733900000
        "DisplayName"="Python 3.12.1 (64-bit)"
        [Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Audacity] 1733900000
        "DisplayName"="Audacity Uninstaller"
        [Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Qt] 1733900000
        "DisplayName"="Qt 6.5.2"
        [Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Driver] 1733900000
        "DisplayName"="NVIDIA Graphics Driver 551.23"
        [Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\NoName] 1733900000
        "DisplayName"=dword:00000001
        [Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\FabFilter] 1733900000
        "DisplayName"="FabFilter \"Pro-Q\" 3"
        [Software\\Wow6432Node\\microsoft\\windows\\CurrentVersion\\Uninstall\\7-Zip] 1733900000
        "DisplayName"="7-Zip 23.01 (x64)"
        [Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Krita] 1733900000
        "DisplayName"="Krita (x64) 5.2"
        """;

    private static List<string> Scan()
    {
        var prefix = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(prefix, "system.reg"), SystemReg);
        Environment.SetEnvironmentVariable("WINEPREFIX", prefix);
        try
        {
            return Grabber.GetInstalledSoftware();
        }
        finally
        {
            // Unset in finally so later tests never see this prefix, even when the scan throws.
            Environment.SetEnvironmentVariable("WINEPREFIX", null);
        }
    }

    [Fact]
    public void ScanCleansFiltersAndStoresTheHashThatTheNextScanReuses()
    {
        // Without the cache file this is a first scan, so nothing can be reused.
        File.Delete(Constants.CacheFPath);
        Constants.UseCached = false;

        // Expected: the bracketed "(x64)" is gone from 7-Zip and Krita, and Python is cut to 3.12.
        // The uninstaller, Qt, the NVIDIA driver and the dword entry are absent, the duplicate
        // 7-Zip appears once, and FabFilter's escaped quotes come back as plain quotes.
        Assert.Equal(["7-Zip 23.01", "Python 3.12", "FabFilter \"Pro-Q\" 3", "Krita 5.2"], Scan());
        Assert.False(Constants.UseCached);
        Assert.True(File.Exists(Constants.CacheFPath));

        // Identical registry content, so this scan is expected to match the stored hash and switch
        // to cached results.
        Scan();
        Assert.True(Constants.UseCached);
        // Reset because Constants is static and shared with the other tests.
        Constants.UseCached = false;
    }

    [Fact]
    public void SavedMapKeepsEveryStatusAndRating()
    {
        var map = new CompatibilityMap();
        var states = new List<Status> { new(StatusType.NATIVE), new(StatusType.YABRIDGE), new(StatusType.NONE) { WineRating = WineRating.None } };
        states.AddRange(Enum.GetValues<ProtonRating>().Select(rating => new Status(StatusType.PROTON) { ProtonRating = rating }));
        // Each kind gets one status: every ProtonRating, and every WineRating but the last, plus a
        // NONE status carrying WineRating.None.
        states.AddRange(Enum.GetValues<WineRating>().SkipLast(1).Select(rating => new Status(StatusType.WINE) { WineRating = rating }));
        for (int i = 0; i < states.Count; i++)
            map.Add(new CompatibilityPair { Name = $"Program {i}", State = states[i] });

        // The results folder may not exist yet, so it is made before saving.
        Directory.CreateDirectory(Path.GetDirectoryName(Constants.CachedResultsFPath)!);
        CacheService.SaveCompatMap(map);
        var restored = CacheService.ReadSavedMap().GetCompatibilityPairs();

        // Comparing type and both ratings pair by pair checks that order and null ratings survive
        // the round trip.
        Assert.Equal(map.GetCompatibilityPairs().Select(pair => (pair.Name, pair.State.Type, pair.State.ProtonRating, pair.State.WineRating)),
            restored.Select(pair => (pair.Name, pair.State.Type, pair.State.ProtonRating, pair.State.WineRating)));
    }

    [Fact]
    public void CorruptionCheckDeletesTheCacheFileLeftAlone()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Constants.CachedResultsFPath)!);
        File.WriteAllText(Constants.CachedResultsFPath, "left from an earlier run");
        File.Delete(Constants.CacheFPath);

        // A results file with no cache file beside it is expected to be deleted.
        CacheService.CheckForAndFixCorruption();

        Assert.False(File.Exists(Constants.CachedResultsFPath));
    }
}
