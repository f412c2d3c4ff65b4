using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HostStandIns;
using Microsoft.VisualStudio;
using ProjectImporter.Core;
using ProjectImporter.Core.Framework;
using ProjectImporter.Core.ProjectConfig;
using Teltarex.VsIde.AvrStudio.Project;
using Teltarex.VsIde.AvrStudio.Project.Management.NavigationView;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.UI;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls;
using Xunit;

namespace ObjProjects.Tests
{
    public class OtherPartsTests
    {
        /// <summary>
        /// Reads a non-public instance field by its exact name and casts it to T, which is how the
        /// test reaches the remapper form's private grid.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        [Fact]
        public void DebugSettingsPageFollowsADeviceChangeFromAnotherPage()
        {
            using (var dir = new TempDir())
            {
                ObjProjectsNode node = OpenProjectTests.Open(CreationTests.Create(CreationTests.Parameters(dir, dir.Elf(), false)).ProjectFilePath);
                try
                {
                    // SetObjects binds the page to the node before Activate builds its editor
                    // control; the parent handle is zero and no rectangle is passed because there
                    // is no real IDE window.
                    var page = new DebugSettingsPage();
                    page.SetObjects(1, new object[] { node });
                    page.Activate(IntPtr.Zero, null, 0);
                    var control = (DebugSettingsHostControl)page.EditorControl;
                    Assert.False(page.IsDirty);

                    // The device is changed on the node itself, as another property page would do
                    // it, and the page must follow it and turn dirty.
                    node.SetProjectProperty("avrdevice", "ATxmega128A1");
                    Assert.Equal("ATxmega128A1", control.DeviceName);
                    Assert.True(page.IsDirty);
                    // Apply clears the dirty flag, so the next change is judged against the
                    // applied device name.
                    Assert.Equal(VSConstants.S_OK, page.Apply());
                    Assert.False(page.IsDirty);

                    // Only the letter case differs from the applied name, so the control shows the
                    // new spelling but the page stays clean.
                    node.SetProjectProperty("avrdevice", "atxmega128a1");
                    Assert.Equal("atxmega128a1", control.DeviceName);
                    Assert.False(page.IsDirty);

                    var toolInfo = new Dictionary<string, object> { { "ToolType", "avrone" } };
                    // The page's private SetProjectProperty writes through to the node: the
                    // dictionary is stored as a project object by reference, as Assert.Same
                    // checks, and the string as a plain property.
                    OpenProjectTests.Invoke(page, "SetProjectProperty", "avrone", toolInfo);
                    OpenProjectTests.Invoke(page, "SetProjectProperty", "avrtool", "avrone");
                    Assert.Same(toolInfo, node.GetProjectObject("avrone"));
                    Assert.Equal("avrone", node.GetProjectProperty("avrtool"));
                }
                finally
                {
                    // Runs even when an assertion fails, so the next test starts with no project
                    // open.
                    HostSolution.Instance.Close(false);
                }
            }
        }

        [Fact]
        public void NavigationViewsGiveTheOutputFile()
        {
            using (var dir = new TempDir())
            {
                ObjProjectsNode node = OpenProjectTests.Open(CreationTests.Create(CreationTests.Parameters(dir, dir.Elf(), false)).ProjectFilePath);
                try
                {
                    EnvDTE.Project project = HostSolution.Instance.Item(1);
                    AvrOutputNavigationInfo output = new ObjProjectsNavigationView(project).GetOutputFiles().Single();
                    Assert.Equal("app.elf", output.File);
                    Assert.Equal("Blink", output.Project);
                    // Built from the project file's folder, then Debug, then the ELF name:
                    // <project folder>/Debug/app.elf.
                    Assert.Equal(Path.Combine(Path.GetDirectoryName(project.FullName), "Debug", "app.elf"), output.AbsoluteFilePath);

                    // Both a null project and one whose object is not an object-file project node
                    // are rejected; the messages are compared word for word.
                    Assert.Equal("Project cannot be null", Assert.ThrowsAny<Exception>(() => new ObjProjectsNavigationView(null)).Message);
                    Assert.Equal("It cannot be null, it has to a objproject node",
                        Assert.ThrowsAny<Exception>(() => new ObjProjectsNavigationView(new HostProject(new object(), project.FullName))).Message);

                    // Without a project, the single entry's AbsolutePath is the OutputDirectory as
                    // given.
                    var objView = new ObjNavigationView { OutputFile = "app.elf", OutputDirectory = dir.Path };
                    Assert.Equal(dir.Path, objView.GetOutputFiles().Single().AbsolutePath);
                }
                finally
                {
                    HostSolution.Instance.Close(false);
                }
            }
        }

        [Fact]
        public void PathRemapperFormResolvesAndCopies()
        {
            using (var dir = new TempDir())
            {
                // Both files exist only under moved/; a.c's alias already points there, while b.c
                // still carries its recorded build path and is flagged for remapping.
                string found = dir.File("moved/a.c");
                dir.File("moved/b.c");
                var map = new Dictionary<string, ObjProjFileMapperInfo>
                {
                    { "/build/a.c", new ObjProjFileMapperInfo { OrginalFilePathRecordedInObjectFile = "/build/a.c", AliasSourceFilePath = found, AbsoluteSourceFilePathInProject = Path.Combine(dir.Path, "project", "a.c") } },
                    { "/build/b.c", new ObjProjFileMapperInfo { OrginalFilePathRecordedInObjectFile = "/build/b.c", AliasSourceFilePath = "/build/b.c", ShouldRemapFile = true, AbsoluteSourceFilePathInProject = Path.Combine(dir.Path, "project", "b.c") } }
                };
                using (var form = new ObjFilePathRemapperUI())
                {
                    var grid = Field<DataGridView>(form, "dgvRemapperGridView");
                    Assert.False(form.SetObjFileMapDictionary(map));
                    // Each row's first cell holds a status key, found for a.c and not found for
                    // b.c, which the grid formats as an image.
                    Assert.Equal(new[] { "fileFound", "fileNotFound" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                    Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.IsAssignableFrom<System.Drawing.Image>(r.Cells[0].FormattedValue));

                    // Narrows the grid to the entry with that recorded path, leaving one row whose
                    // second cell is that path.
                    form.ResolveFilePath("/build/b.c");
                    Assert.Equal("/build/b.c", grid.Rows.Cast<DataGridViewRow>().Single().Cells[1].Value);

                    // A file picked in one row: its folder resolves the other entries' files of the same name.
                    OpenProjectTests.Invoke(form, "ResolveFilePathUsingParent", Path.Combine(dir.Path, "moved"));
                    // The map's own entry object is updated: its alias now points beside the
                    // picked folder, it no longer needs remapping, and the remaining row turns to
                    // found.
                    Assert.Equal(Path.Combine(dir.Path, "moved", "b.c"), map["/build/b.c"].AliasSourceFilePath);
                    Assert.False(map["/build/b.c"].ShouldRemapFile);
                    Assert.Equal("fileFound", grid.Rows[0].Cells[0].Value);

                    // Finishing copies each entry's alias file to its path in the project, so both
                    // files then exist under project/.
                    OpenProjectTests.Invoke(form, "btnFinish_Click", form, EventArgs.Empty);
                    Assert.True(File.Exists(Path.Combine(dir.Path, "project", "a.c")));
                    Assert.True(File.Exists(Path.Combine(dir.Path, "project", "b.c")));
                }
            }
        }

        private class ImportSolution : IAVRSolution
        {
            public Microsoft.VisualStudio.Shell.Interop.IVsSolution Solution { get { return HostSolution.Instance; } }
        }

        /// <summary>
        /// AddProjectToSolution names the WPF dispatcher, so under Mono it cannot load at all; the
        /// steps it joins run here: the settings, the creation parameters and the device question.
        /// </summary>
        [Fact]
        public void ImportTakesTheSourceProjectsSettingsAndAsksForADevice()
        {
            var settings = new ConversionSettings { ProjectName = "Old", AvrStudioSolutionPath = "/imported", SourceProjectPath = "/old/old.aps" };
            var target = new ObjectProjectConversionTarget(new ImportSolution(), settings);
            target.UpdateGeneralSettings(new AVRStudio5GeneralSettings { DeviceName = "ATmega16", ObjectFileName = "app.elf" });

            var parameters = (CreationParameters)OpenProjectTests.Invoke(target, "GetCreationParams");
            Assert.Equal("app.elf", parameters.ObjectFilePath);
            Assert.Equal("Old", parameters.ProjectName);
            Assert.Equal("/imported", parameters.ProjectParentFolderLocation);
            Assert.Equal("ATmega16", parameters.AVRDeviceName);
            Assert.True(parameters.SuppressWizard);
            Assert.True(parameters.IsLinkFile);
            Assert.Equal(Teltarex.VsIde.AvrStudio.Project.Management.RootFolderCreationPattern.VirtualFolder, parameters.FolderCreationPattern);
            Assert.Same(HostSolution.Instance, parameters.VsSolution);

            // The device page's host is closed unanswered here, which counts as cancelled.
            Exception cancelled = Assert.ThrowsAny<Exception>(() => OpenProjectTests.Invoke(target, "GetDeviceNameFromWizard"));
            Assert.Equal("Device selection wizard cancelled by user", cancelled.Message);
            // The message naming PresentationFramework shows the failure is the missing WPF
            // assembly, not the import steps checked above.
            Assert.Contains("PresentationFramework", Assert.ThrowsAny<Exception>(() => target.AddProjectToSolution()).Message);
        }
    }
}
