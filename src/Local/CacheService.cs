/*
 * Manages two cache files: a SHA-256 hash of the installed software list and a binary file of
 * saved compatibility results. Grabber compares the current list against the stored hash and
 * stores a fresh hash when they differ. SaveCompatMap and ReadSavedMap write and read results in
 * the same field order. CheckForAndFixCorruption deletes both files when either one is missing, so
 * they are kept or discarded together.
 */
using System.Security.Cryptography;
using Teleport.Classification;
using Teleport.Models;

namespace Teleport.Local
{
   public static class CacheService
   {
      public static void CheckForAndFixCorruption()
      {
         // A leftover directory with this name in the temp path also clears the caches before the
         // directory itself is removed.
         string pdbDir = Path.Combine(Path.GetTempPath(), "pdb_teleport_checker");

         // Check that both cache files exist
         if (!File.Exists(Constants.CacheFPath) || !File.Exists(Constants.CachedResultsFPath))
            ClearAll();

         // Check if the report directory exists
         if (Directory.Exists(pdbDir))
         {
            ClearAll();
            Directory.Delete(pdbDir, recursive: true);
         }
      }

      private static void ClearAll()
      {
         if (File.Exists(Constants.CachedResultsFPath))
            File.Delete(Constants.CachedResultsFPath);

         if (File.Exists(Constants.CacheFPath))
            File.Delete(Constants.CacheFPath);
      }

      public static bool VerifyInstalledSoftwareHash(List<string> softwareList)
      {
         if (!File.Exists(Constants.CacheFPath))
            return false;

         var calculatedHash = CalculateHash(softwareList);
         var storedHash = LoadStoredHash();
         // Returns false when the file is missing or the hash differs; the empty array from
         // LoadStoredHash never equals the 32-byte hash.
         return calculatedHash.SequenceEqual(storedHash);
      }

      public static void SaveCompatMap(CompatibilityMap compatMap)
      {
         using var stream = File.Open(Constants.CachedResultsFPath, FileMode.Create);
         using var writer = new BinaryWriter(stream);
         // Layout: an Int32 count, then a length-prefixed name string and state string for each
         // pair; ReadSavedMap reads in the same order and relies on the count.
         writer.Write(compatMap.Count());
         foreach (var pair in compatMap.GetCompatibilityPairs())
         {
            writer.Write(pair.Name);
            writer.Write(pair.State.ToString());
         }
      }

      public static CompatibilityMap ReadSavedMap()
      {
         CompatibilityMap store = new();
         using var file = File.Open(Constants.CachedResultsFPath, FileMode.Open);
         using var reader = new BinaryReader(file);
         var count = reader.ReadInt32();
         for (var i = 0; i < count; i++)
         {
            var name = reader.ReadString();
            var stat = reader.ReadString();
            // The state text goes back through BinaryStateMapper, so it must keep the keywords
            // that mapper searches for.
            store.Add(new CompatibilityPair() { Name = name, State = BinaryStateMapper.MapStringToState(stat) });
         }
         return store;
      }

      public static void StoreHash(List<string> softwareList)
      {
         string createdHashesPath = Constants.CacheFPath;
         var hash = CalculateHash(softwareList);
         var dir = Path.GetDirectoryName(createdHashesPath);

         // The directory is created only when the file is absent; WriteAllBytes overwrites any
         // existing hash.
         if (!File.Exists(createdHashesPath))
            Directory.CreateDirectory(dir!);

         File.WriteAllBytes(createdHashesPath, hash);
      }

      private static byte[] CalculateHash(List<string> softwareList)
      {
         // Names are joined with commas before hashing, so reordering the list changes the hash.
         return SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(string.Join(",", softwareList)));
      }

      private static byte[] LoadStoredHash()
      {
         if (!File.Exists(Constants.CacheFPath))
            return [];

         return File.ReadAllBytes(Constants.CacheFPath);
      }

   }
}
