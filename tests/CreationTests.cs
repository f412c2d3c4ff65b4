/*
 * Builds an object-file project from an ELF in a temporary folder by calling ObjProjectsCreator's
 * non-public steps through reflection, then reads the saved project XML back to check its
 * properties, its Compile items and the copied sources. Parameters, Step and Create are shared
 * with OpenProjectTests, which opens the projects these helpers create. The remaining tests cover
 * the empty-parameter messages, the relative paths each folder pattern gives, and which parts of a
 * previous file mapping carry over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Linq;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;
using Xunit;

namespace ObjProjects.Tests
{
    public class CreationTests
    {
        /// <summary>
        /// A valid set of parameters: the project is named Blink under dir/projects, and the wizard
        /// and remapper dialog are suppressed so no window is needed. The link flag decides whether
        /// Create copies the sources into the project or leaves them in place.
        /// </summary>
        internal static CreationParameters Parameters(TempDir dir, string objectFile, bool link)
        {
            return new CreationParameters
            {
                ObjectFilePath = objectFile,
                ProjectName = "Blink",
                ProjectParentFolderLocation = Path.Combine(dir.Path, "projects"),
                AVRDeviceName = "ATmega128",
                SuppressWizard = true,
                SuppressRemapperDialog = true,
                FolderCreationPattern = RootFolderCreationPattern.SameAsProject,
                IsLinkFile = link
            };
        }

        /// <summary>
        /// Looks the step up by name as a non-public, parameterless instance method. It rethrows
        /// the inner exception of the TargetInvocationException so that tests compare the step's
        /// own exception message rather than the reflection wrapper.
        /// </summary>
        internal static void Step(ObjProjectsCreator creator, string step)
        {
            try
            {
                typeof(ObjProjectsCreator).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(creator, null);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// CreateObjProject's steps in its order; the WPF remapper in PerformRemappingAndFileCopy
        /// cannot load here, so its suppressed path, the copy, is run as it runs it.
        /// </summary>
        internal static ObjProjectInfo Create(CreationParameters parameters)
        {
            // Each step reads what the one before it set on the creator, so the order must stay as
            // written. The copy runs only for projects that are not linked, which is why the
            // linked test finds no app folder in the project.
            var creator = new ObjProjectsCreator(parameters);
            Step(creator, "CreateProjectInfo");
            Step(creator, "GetProjectFilesFromObjectFile");
            if (!parameters.IsLinkFile)
            {
                ObjProjectUtilities.CopyFilesToProjectDir(creator.ProjectInfo.ObjectFileToDiskFileMapper);
            }
            Step(creator, "CreateAndSaveObjProjectFile");
            return creator.ProjectInfo;
        }

        /// <summary>
        /// Keys each Compile item by its FilePathFromObjectFile metadata, matching on local names
        /// so the XML namespace does not matter. Single throws if an item lacks that metadata or
        /// repeats it, and ToDictionary throws on two items with the same path, so a malformed
        /// project fails the test here.
        /// </summary>
        private static Dictionary<string, XElement> Compiles(string projectFile)
        {
            return XDocument.Load(projectFile).Descendants().Where(e => e.Name.LocalName == "Compile")
                .ToDictionary(e => e.Elements().Single(m => m.Name.LocalName == "FilePathFromObjectFile").Value);
        }

        private static string Metadata(XElement item, string name)
        {
            return item.Elements().Single(m => m.Name.LocalName == name).Value;
        }

        [Fact]
        public void CreatesProjectFromTheSourcesAnElfRecords()
        {
            using (var dir = new TempDir())
            {
                // The asserts below take the output directory, name and extension from this path:
                // the project's output is the ELF itself, dir/app.elf.
                string elf = dir.Elf();
                ObjProjectInfo info = Create(Parameters(dir, elf, false));

                XDocument project = XDocument.Load(info.ProjectFilePath);
                Func<string, string> property = name => project.Descendants().Single(e => e.Name.LocalName == name).Value;
                Assert.Equal(Path.Combine(dir.Path, "projects", "Blink", "Blink", "Blink.objproj"), info.ProjectFilePath);
                Assert.Equal("ATmega128", property("avrdevice"));
                Assert.Equal(dir.Path, property("OutputDirectory"));
                Assert.Equal("app", property("OutputFileName"));
                Assert.Equal(".elf", property("OutputFileExtension"));
                Assert.Equal("app.elf", property("OutputFile"));
                // BitConverter.ToString gives pairs such as "AB-CD"; removing the dashes gives the
                // uppercase hex string the project stores.
                Assert.Equal(BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(elf))).Replace("-", ""), property("MD5HashValue"));
                Assert.Equal(info.Project.ID, property("ProjectGuid"));

                // The ELF records its sources under dir/src. With the SameAsProject pattern their
                // folder in the project starts below src, so main.c is included as "app/main.c",
                // with a forward slash.
                string main = Path.Combine(dir.Path, "src", "app", "main.c");
                string add = Path.Combine(dir.Path, "src", "lib", "add.c");
                Dictionary<string, XElement> compiles = Compiles(info.ProjectFilePath);
                // Both sides are sorted because the dictionary does not keep the project's item
                // order.
                Assert.Equal(new[] { main, add }.OrderBy(k => k), compiles.Keys.OrderBy(k => k));
                Assert.Equal("app/main.c", compiles[main].Attribute("Include").Value);
                Assert.Equal(main, Metadata(compiles[main], "AliasFilePath"));
                // The copy keeps the app and lib subfolders under the project folder.
                Assert.True(File.Exists(Path.Combine(info.ProjectFolderPath, "app", "main.c")));
                Assert.True(File.Exists(Path.Combine(info.ProjectFolderPath, "lib", "add.c")));
            }
        }

        [Fact]
        public void EachDwarfVersionAndEachToolGiveTheSameSources()
        {
            using (var dir = new TempDir())
            {
                // Runs only the first two steps, so nothing is copied or saved and each call can
                // reuse the same folder and project name. The list is sorted to make the
                // comparisons independent of table order.
                Func<string, string, IEnumerable<string>> sources = (elf, tool) =>
                {
                    CreationParameters parameters = Parameters(dir, elf, false);
                    parameters.AvrToolName = tool;
                    var creator = new ObjProjectsCreator(parameters);
                    Step(creator, "CreateProjectInfo");
                    Step(creator, "GetProjectFilesFromObjectFile");
                    return creator.ProjectInfo.ProjectFiles.OrderBy(f => f).ToList();
                };
                // The two files differ only in the DWARF version asked for, so the same expected
                // list checks that both line-table layouts give the same absolute paths.
                string dwarf4 = dir.Elf("app4.elf", 4);
                string dwarf5 = dir.Elf("app5.elf", 5);

                // The list is in ordinal order: "src/app" sorts before "src/lib".
                string[] expected = { Path.Combine(dir.Path, "src", "app", "main.c"), Path.Combine(dir.Path, "src", "lib", "add.c") }; // sorted
                // The same version 5 file is read with a second tool name, and the result must not
                // change.
                Assert.Equal(expected, sources(dwarf4, "avrsimulator"));
                Assert.Equal(expected, sources(dwarf5, "avrsimulator"));
                Assert.Equal(expected, sources(dwarf5, "avrone"));
            }
        }

        [Fact]
        public void LinkedProjectNamesTheSourcesWhereTheyAre()
        {
            using (var dir = new TempDir())
            {
                ObjProjectInfo info = Create(Parameters(dir, dir.Elf(), true));

                string main = Path.Combine(dir.Path, "src", "app", "main.c");
                XElement item = Compiles(info.ProjectFilePath)[main];
                // In a linked project the item's Include is the source's own absolute path. The
                // path within the project moves to the Link metadata, and no copy is made, so the
                // app folder is absent.
                Assert.Equal(main, item.Attribute("Include").Value);
                Assert.Equal("app/main.c", Metadata(item, "Link"));
                Assert.False(Directory.Exists(Path.Combine(info.ProjectFolderPath, "app")));
            }
        }

        [Fact]
        public void MissingObjectFileFailsTheCreation()
        {
            using (var dir = new TempDir())
            {
                // CreateProjectInfo does not need the object file. Only reading its sources fails,
                // and it fails with the resource message for a missing base object file.
                var creator = new ObjProjectsCreator(Parameters(dir, Path.Combine(dir.Path, "gone.elf"), false));
                Step(creator, "CreateProjectInfo");

                Exception e = Assert.ThrowsAny<Exception>(() => Step(creator, "GetProjectFilesFromObjectFile"));
                Assert.Equal(Resources.CouldNotFindTheBaseObjectFile, e.Message);
            }
        }

        [Fact]
        public void EachEmptyCreationParameterIsNamed()
        {
            using (var dir = new TempDir())
            {
                // Each case empties one parameter of an otherwise valid set, covering whitespace,
                // an empty string and null. Each key is its own delegate instance, so the four
                // entries never collide.
                var cases = new Dictionary<Action<CreationParameters>, string>
                {
                    { p => p.ObjectFilePath = " ", Resources.InvalidObjectFilePathInCreationParams },
                    { p => p.ProjectName = "", Resources.InvalidProjectNameInCreationParams },
                    { p => p.ProjectParentFolderLocation = null, Resources.InvalidProjectParentFolderLocationInCreationParams },
                    { p => p.AVRDeviceName = "", Resources.InvalidAvrDeviceNameInCreationParams }
                };
                foreach (KeyValuePair<Action<CreationParameters>, string> emptied in cases)
                {
                    // The parameters are built fresh for each case so that only one field is empty
                    // at a time. app.elf need not exist because only CreateProjectInfo runs.
                    CreationParameters parameters = Parameters(dir, "app.elf", false);
                    emptied.Key(parameters);
                    Exception e = Assert.ThrowsAny<Exception>(() => Step(new ObjProjectsCreator(parameters), "CreateProjectInfo"));
                    // The message is the general failure text with the reason for the emptied
                    // parameter formatted into it.
                    Assert.Equal(string.Format(Resources.CouldNotCreateProjectInfoFromCreationParams, emptied.Value), e.Message);
                }
            }
        }

        [Fact]
        public void RelativePathsStartAtTheRootFolderOfThePattern()
        {
            using (var dir = new TempDir())
            {
                string main = dir.File("src/app/main.c");
                string add = dir.File("src/lib/add.c");
                foreach (RootFolderCreationPattern pattern in new[] { RootFolderCreationPattern.SameAsProject, RootFolderCreationPattern.ProjectWithSourceFileName })
                {
                    // A new info for each pattern, so the mapper is rebuilt from these two files
                    // alone.
                    var info = new ObjProjectInfo { ProjectFolderPath = Path.Combine(dir.Path, "project") };
                    info.ProjectFiles.Add(main);
                    info.ProjectFiles.Add(add);
                    info.RebuildObjectFileToDiskFileMapper(new CreationParameters { FolderCreationPattern = pattern });

                    // SameAsProject makes paths relative to the files' common folder src.
                    // ProjectWithSourceFileName keeps the whole absolute path without its first
                    // character, the root slash: "/tmp/x/src/app/main.c" becomes
                    // "tmp/x/src/app/main.c". This expectation holds only for rooted Unix-style
                    // paths.
                    string expected = pattern == RootFolderCreationPattern.SameAsProject ? "app/main.c" : main.Substring(1);
                    Assert.Equal(expected, info.ObjectFileToDiskFileMapper[main].RelativeSourceFilePathInProject);
                    // The absolute path in the project is always the project folder combined with
                    // the relative path.
                    Assert.Equal(Path.Combine(dir.Path, "project", expected), info.ObjectFileToDiskFileMapper[main].AbsoluteSourceFilePathInProject);
                }

                // The tree from a list of files names them from their common folder.
                Assert.Equal(new[] { Path.Combine("app", "main.c"), Path.Combine("lib", "add.c") },
                    ObjProjectUtilities.ConstructSourceTree(new[] { main, add }).Nodes.Select(node => node.RelativePath));
            }
        }

        [Fact]
        public void PreviousMappingCarriesOverForKnownFilesOnly()
        {
            // Only paths are used here; no file needs to exist on disk.
            var info = new ObjProjectInfo { ProjectFolderPath = "/p" };
            info.ProjectFiles.Add("/src/a.c");
            // With a single file, its common folder is /src, so its relative path is "a.c".
            info.RebuildObjectFileToDiskFileMapper(new CreationParameters());
            var previous = new Dictionary<string, ObjProjFileMapperInfo>
            {
                { "/src/a.c", new ObjProjFileMapperInfo { AliasSourceFilePath = "/moved/a.c", ShouldRemapFile = false, IsLinkFile = true, RelativeSourceFilePathInProject = "x" } },
                { "/src/new.c", new ObjProjFileMapperInfo { AliasSourceFilePath = "/moved/new.c" } }
            };

            // For a.c, the alias, the remap flag and the link flag come from the previous entry,
            // but the relative path "x" does not: the rebuilt "a.c" stays. new.c is not among the
            // project files, so it is not added and the mapper keeps a single entry.
            info.UpdateObjectFileToDiskFileMapper(previous);

            ObjProjFileMapperInfo kept = info.ObjectFileToDiskFileMapper["/src/a.c"];
            Assert.Equal("/moved/a.c", kept.AliasSourceFilePath);
            Assert.False(kept.ShouldRemapFile);
            Assert.True(kept.IsLinkFile);
            Assert.Equal("a.c", kept.RelativeSourceFilePathInProject);
            Assert.Single(info.ObjectFileToDiskFileMapper);
        }
    }
}
