/*
 * Decides whether a program name looks like a VST plugin. It first matches vendor substrings from
 * Constants.CommonVstVendors, then searches the standard Windows VST2 and VST3 folders recursively
 * for a file named after the program.
 */
using System.IO;

namespace Teleport.Classification
{
    internal static class VSTs
    {
        internal static bool IsVstInstalled(string name)
        {
            string vstBaseDir = @"C:\Program Files\Common Files\VST\";

            // Lowercasing here applies both to the vendor comparison and to the file patterns
            // below.
            name = name.ToLower();

            foreach (string vendor in Constants.CommonVstVendors)
            {
                // This is a plain substring test, so any name containing a vendor string returns
                // true without touching the disk.
                if (name.Contains(vendor))
                    return true;
            }

            if (Directory.Exists(vstBaseDir + "VST2"))
            {
                string[] directories = [vstBaseDir + "VST2"];

                foreach (string directory in directories)
                {
                    // Matches "name.dll" anywhere below VST2. Any single hit is enough.
                    string[] files = Directory.GetFiles(directory, name + ".dll", SearchOption.AllDirectories);

                    if (files.Length > 0)
                        return true;
                }
            }

            if (Directory.Exists(@"C:\Program Files\Common Files\VST3"))
            {
                string[] directories = [@"C:\Program Files\Common Files\VST3"];

                foreach (string directory in directories)
                {
                    // Same search for "name.vst3" files below VST3.
                    string[] files = Directory.GetFiles(directory, name + ".vst3", SearchOption.AllDirectories);

                    if (files.Length > 0)
                        return true;
                }
            }

            // Reached when neither folder exists or nothing matched.
            return false;
        }
    }
}
