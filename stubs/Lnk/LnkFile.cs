// Stand-in for the Lnk NuGet package, which is not served here. Only what Teleport calls:
// it reads the local target path out of a Windows shortcut (the Shell Link binary format).
using System.Text;

namespace Lnk
{
    public class LnkFile
    {
        private const int HeaderSize = 0x4C;
        private const int HasLinkTargetIdList = 0x1;
        private const int HasLinkInfo = 0x2;
        private const int VolumeIdAndLocalBasePath = 0x1;

        public string LocalPath { get; } = string.Empty;

        public LnkFile(byte[] rawBytes, string sourceFile, int codePage)
        {
            if (rawBytes.Length < HeaderSize || BitConverter.ToInt32(rawBytes, 0) != HeaderSize)
                throw new InvalidDataException($"{sourceFile} is not a shortcut");

            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var encoding = Encoding.GetEncoding(codePage);
            int linkFlags = BitConverter.ToInt32(rawBytes, 0x14);
            int linkInfo = HeaderSize;
            if ((linkFlags & HasLinkTargetIdList) != 0)
                linkInfo += 2 + BitConverter.ToUInt16(rawBytes, linkInfo);
            if ((linkFlags & HasLinkInfo) == 0)
                return;

            int linkInfoFlags = BitConverter.ToInt32(rawBytes, linkInfo + 8);
            if ((linkInfoFlags & VolumeIdAndLocalBasePath) == 0)
                return;

            string localBasePath = ReadString(rawBytes, linkInfo + BitConverter.ToInt32(rawBytes, linkInfo + 16), encoding);
            string commonPathSuffix = ReadString(rawBytes, linkInfo + BitConverter.ToInt32(rawBytes, linkInfo + 24), encoding);
            LocalPath = localBasePath + commonPathSuffix;
        }

        private static string ReadString(byte[] bytes, int start, Encoding encoding)
        {
            int end = Array.IndexOf(bytes, (byte)0, start);
            if (end < 0)
                throw new InvalidDataException("Unterminated string in shortcut");
            return encoding.GetString(bytes, start, end - start);
        }
    }
}
