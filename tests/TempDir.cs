/*
 * Gives each test its own empty folder under the system temp path, writes source files into it,
 * compiles them to an ELF with gcc, and deletes the folder on Dispose.
 */
using System;
using System.IO;

namespace ObjProjects.Tests
{
    /// <summary>A folder of files a test makes, removed afterwards.</summary>
    public sealed class TempDir : IDisposable
    {
        public TempDir()
        {
            // A GUID in N format keeps folder names unique across tests running at once.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "objproj-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        public string File(string relativePath, string text = "int x;\n")
        {
            string path = System.IO.Path.Combine(Path, relativePath);
            // Creates any missing parent folders, so nested paths such as src/lib/add.c work.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Builds an ELF with DWARF line tables of the given version from two C files in two folders.</summary>
        public string Elf(string name = "app.elf", int dwarfVersion = 4)
        {
            File("src/lib/add.c", "int add(int a, int b) { return a + b; }\n");
            File("src/app/main.c", "int add(int, int);\nint main(void) { return add(1, 2); }\n");
            var gcc = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("gcc", "-g -gdwarf-" + dwarfVersion + " src/app/main.c src/lib/add.c -o " + name)
            {
                WorkingDirectory = Path,
                UseShellExecute = false
            });
            // Waits for gcc so the ELF is finished before its path is returned.
            gcc.WaitForExit();
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            try
            {
                // Deletes recursively; an IOException, such as a file still in use, is swallowed
                // so cleanup never fails the test.
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
