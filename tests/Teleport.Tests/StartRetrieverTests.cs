/*
 * Checks StartRetriever.ResolveShortcut on a hand-built shortcut and on a file that is not one.
 * The builder places every offset by hand, so the path is found only by following the flags and
 * offsets as laid out.
 */
using System.Text;
using Teleport.Exceptions;
using Teleport.Finders;

namespace Teleport.Tests;

public class StartRetrieverTests
{
    // A shortcut as Windows writes it: header, a LinkTargetIDList to skip, then a LinkInfo whose
    // LocalBasePath and CommonPathSuffix make the target.
    private static byte[] Shortcut(string localBasePath, string commonPathSuffix)
    {
        // Latin-1 turns é into the single byte 0xE9, which the resolved path must decode back to
        // é.
        var encoding = Encoding.Latin1;
        var basePath = encoding.GetBytes(localBasePath + "\0");
        var suffix = encoding.GetBytes(commonPathSuffix + "\0");
        var bytes = new List<byte>();
        var header = new byte[0x4C];
        BitConverter.GetBytes(0x4C).CopyTo(header, 0);
        // Flags 0x1 | 0x2: an ID list follows the header, and a LinkInfo is present.
        BitConverter.GetBytes(0x1 | 0x2).CopyTo(header, 0x14);
        bytes.AddRange(header);
        // An ID list of size 4, then its four bytes, so LinkInfo starts at 0x4C + 2 + 4 = 0x52.
        bytes.AddRange(BitConverter.GetBytes((ushort)4));
        bytes.AddRange(new byte[] { 2, 0, 0, 0 });
        const int linkInfoHeaderSize = 0x1C;
        // Seven 4-byte fields: total size, header size 0x1C, flags 1, volume ID offset, base path
        // offset, network offset 0, and suffix offset. 7 × 4 = 0x1C, so the base path starts right
        // after them and the suffix right after its bytes.
        int[] linkInfo = [linkInfoHeaderSize + basePath.Length + suffix.Length, linkInfoHeaderSize, 1, 0,
            linkInfoHeaderSize, 0, linkInfoHeaderSize + basePath.Length];
        foreach (int field in linkInfo)
            bytes.AddRange(BitConverter.GetBytes(field));
        bytes.AddRange(basePath);
        bytes.AddRange(suffix);
        return [.. bytes];
    }

    [Fact]
    public void ResolveShortcutGivesTheTargetPath()
    {
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.lnk");
        File.WriteAllBytes(path, Shortcut(@"C:\Program Files\Café\", "café.exe"));

        Assert.Equal(@"C:\Program Files\Café\café.exe", StartRetriever.ResolveShortcut(path));
        File.Delete(path);
    }

    [Fact]
    public void ResolveShortcutOfAnotherFileIsEmptyAndLogged()
    {
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.lnk");
        File.WriteAllText(path, "not a shortcut");

        // A file that is not a shortcut gives an empty string and a logged "Error resolving
        // shortcut" entry instead of an exception.
        Assert.Equal(string.Empty, StartRetriever.ResolveShortcut(path));
        Assert.Contains(Logger.GetDebugInfo().Item1, error => error.StartsWith("Error resolving shortcut"));
        File.Delete(path);
    }
}
