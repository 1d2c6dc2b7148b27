/*
 * The archive path is stored at construction and only opened when ExtractToDirectory runs, so a
 * missing file fails there, not in the constructor.
 */
using System.IO;
using System.IO.Compression;

namespace Valbetra.Dornezo.Configurator.Utils
{
    /// <summary>
    /// Unpacks a zip archive into a folder, replacing files that are already there.
    /// </summary>
    public class Unzip
    {
        private readonly string _fileName;

        public Unzip(string fileName)
        {
            _fileName = fileName;
        }

        public void ExtractToDirectory(string directoryName)
        {
            using (var archive = ZipFile.OpenRead(_fileName))
            {
                foreach (var entry in archive.Entries)
                {
                    var path = Path.Combine(directoryName, entry.FullName);
                    // Each entry's folder is created first, so nested paths work even when the
                    // archive lists no separate folder entries.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // An entry with an empty Name is a folder entry; only its directory is
                    // created.
                    if (entry.Name.Length > 0)
                    {
                        // Passing true overwrites a file that is already at the path.
                        entry.ExtractToFile(path, true);
                    }
                }
            }
        }
    }
}
