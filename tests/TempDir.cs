using System;
using System.IO;

namespace ObjProjects.Tests
{
    /// <summary>A folder of files a test makes, removed afterwards.</summary>
    public sealed class TempDir : IDisposable
    {
        public TempDir()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "objproj-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        public string File(string relativePath, string text = "int x;\n")
        {
            string path = System.IO.Path.Combine(Path, relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Builds an ELF with DWARF 4 line tables from two C files in two folders.</summary>
        public string Elf()
        {
            File("src/lib/add.c", "int add(int a, int b) { return a + b; }\n");
            File("src/app/main.c", "int add(int, int);\nint main(void) { return add(1, 2); }\n");
            var gcc = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("gcc", "-g -gdwarf-4 src/app/main.c src/lib/add.c -o app.elf")
            {
                WorkingDirectory = Path,
                UseShellExecute = false
            });
            gcc.WaitForExit();
            return System.IO.Path.Combine(Path, "app.elf");
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
