using Teltarex.VsIde.AvrStudio.Project.ObjProjects;
using Xunit;

namespace ObjProjects.Tests
{
    public class ObjFileResolverTests
    {
        // Paths are given as the IDE's host gives them (backslashes); MONO_IOMAP=all maps them to the disk.
        [Fact]
        public void ResolvesRecordedFileAgainstTheAliasFolder()
        {
            using (var dir = new TempDir())
            {
                dir.File("new/src/a.c");
                string alias = dir.Path.Replace('/', '\\') + @"\new\sub";

                Assert.Equal(dir.Path.Replace('/', '\\') + @"\new\src\a.c", ObjFileResolver.Resolve(@"\build\proj\sub", alias, @"\build\proj\src\a.c"));
                // The object file may record the folders in another letter case.
                Assert.Equal(dir.Path.Replace('/', '\\') + @"\new\src\a.c", ObjFileResolver.Resolve(@"\Build\Proj\sub", alias, @"\build\proj\src\a.c"));
                Assert.Equal(string.Empty, ObjFileResolver.Resolve(@"\build\proj\sub", alias, @"\build\proj\src\missing.c"));
                Assert.Equal(string.Empty, ObjFileResolver.Resolve(@"\a\b\c\d\e", @"C:\x\new", @"\a\x.c"));
            }
        }
    }
}
