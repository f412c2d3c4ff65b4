/*
 * Opens projects made by CreationTests through the package's project factory in HostSolution, then
 * checks the resulting hierarchy, the file map and its publication to the debugger, the
 * object-file watcher, the reload dialog, the reload's readback, command status, deletion and the
 * General property page. These tests share process-wide state: the HostSolution instance,
 * ObjectFileDebugContext.MappedSourceFilePaths, ObjProjectsWatcher.IsChangeEventFired, the
 * WatchInitiated flag and Application.OpenForms. For that reason parallel runs are disabled, and
 * each test closes the solution in a finally block so the next starts from an empty solution,
 * which the Count checks rely on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HostStandIns;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.VsIde.AvrStudio.Debugging.DebugEngine;
using Teltarex.VsIde.AvrStudio.Project.Common;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObjProjects.Tests
{
    public class OpenProjectTests
    {
        /// <summary>
        /// The package's command group, queried and executed below with the ids 0x111 to 0x113.
        /// </summary>
        private static readonly Guid CommandSet = new Guid("61B5AA1B-2668-42EC-BC71-4E141CE121AA");

        /// <summary>The host's part: load the package, then open the file through its factory.</summary>
        internal static ObjProjectsNode Open(string projectFile)
        {
            // A fresh package is initialized through reflection so that its factory can serve the
            // file. CreateProject is called with empty type and interface guids, and the project
            // is then taken as the item at position Count, the one just added.
            var package = new ObjProjectsPackage();
            Invoke(package, "Initialize");
            Guid type = Guid.Empty, iid = Guid.Empty;
            IntPtr unknown;
            Assert.Equal(VSConstants.S_OK, HostSolution.Instance.CreateProject(ref type, projectFile, null, null, 0, ref iid, out unknown));
            return (ObjProjectsNode)HostSolution.Instance.Item(HostSolution.Instance.Count).Object;
        }

        /// <summary>
        /// A Type as the target selects its static methods. Otherwise the object's own type is
        /// searched, public and non-public alike. The first method with the given name and argument
        /// count wins, so overloads with equal counts cannot be told apart. The inner exception is
        /// rethrown so that tests see the method's own exception.
        /// </summary>
        internal static object Invoke(object target, string method, params object[] arguments)
        {
            try
            {
                return (target as Type ?? target.GetType()).GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                    .First(m => m.Name == method && m.GetParameters().Length == arguments.Length).Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Depth-first, yielding each node before its children. The parent itself is not yielded.
        /// </summary>
        private static IEnumerable<HierarchyNode> Nodes(HierarchyNode parent)
        {
            for (HierarchyNode node = parent.FirstChild; node != null; node = node.NextSibling)
            {
                yield return node;
                foreach (HierarchyNode child in Nodes(node))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// The result is a by-ref argument. Reflection writes it back into the arguments array, so
        /// it has to be read from arguments[3] after the call.
        /// </summary>
        private static int QueryStatus(HierarchyNode node, Guid group, uint command, out QueryStatusResult result)
        {
            result = QueryStatusResult.NOTSUPPORTED;
            object[] arguments = { group, command, IntPtr.Zero, result };
            int hr = (int)typeof(HierarchyNode).GetMethod("QueryStatusOnNode", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(node, arguments);
            result = (QueryStatusResult)arguments[3];
            return hr;
        }

        [Fact]
        public void OpensTheProjectWithItsFilesFoldersAndMap()
        {
            using (var dir = new TempDir())
            {
                ObjProjectInfo info = CreationTests.Create(CreationTests.Parameters(dir, dir.Elf(), false));
                ObjProjectsNode node = Open(info.ProjectFilePath);
                try
                {
                    string main = Path.Combine(dir.Path, "src", "app", "main.c");
                    List<HierarchyNode> nodes = Nodes(node).ToList();
                    ObjProjectsFileNode mainNode = nodes.OfType<ObjProjectsFileNode>().Single(n => n.FilePathFromObjectFile == main);
                    Assert.Equal(2, nodes.OfType<ObjProjectsFileNode>().Count());
                    // The folder nodes come in hierarchy order: app, then lib.
                    Assert.Equal(new[] { "app", "lib" }, nodes.OfType<ObjProjectsFolderNode>().Select(f => Path.GetFileName(f.Url)));
                    Assert.Equal(main, mainNode.AliasFilePath);
                    // The node's Url is the copy inside the project folder, while AliasFilePath
                    // stays the original source.
                    Assert.Equal(Path.Combine(info.ProjectFolderPath, "app", "main.c"), mainNode.Url);
                    Assert.Equal(2, node.ObjProjectFileMap.Count);
                    Assert.Equal(mainNode.Url, node.ObjProjectFileMap[main].AbsoluteSourceFilePathInProject);
                    // Opening publishes the map to the debugger's static table, keyed by the path
                    // the ELF records and giving the copy in the project.
                    Assert.Equal(mainNode.Url, ObjectFileDebugContext.MappedSourceFilePaths[main]);
                    Assert.Equal("ATmega128", node.GetProjectProperty("avrdevice"));
                    Assert.NotNull(node.fileReadOnlyHandler);
                }
                finally
                {
                    HostSolution.Instance.Close(false);
                }
                // Closing clears the read-only handler and empties the static table, so a later
                // test does not see this project's paths.
                Assert.Null(node.fileReadOnlyHandler);
                Assert.Empty(ObjectFileDebugContext.MappedSourceFilePaths);
            }
        }

        [Fact]
        public void MissingObjectFileFailsTheLoad()
        {
            using (var dir = new TempDir())
            {
                string elf = dir.Elf();
                ObjProjectInfo info = CreationTests.Create(CreationTests.Parameters(dir, elf, false));
                // The project file stays, but its object file is gone before the open.
                File.Delete(elf);
                try
                {
                    // The load fails with a MissingFieldException whose message names the missing
                    // ELF path.
                    Exception e = Assert.Throws<MissingFieldException>(() => Open(info.ProjectFilePath));
                    Assert.Equal("Failed to open project due to object file(" + elf + ") is missing.", e.Message);
                }
                finally
                {
                    // The failed load leaves the process-wide watcher flag set, as in the IDE until it restarts.
                    typeof(ObjProjectsNode).GetField("WatchInitiated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                }
            }
        }

        [Fact]
        public void WatcherRaisesOncePerContentChangeAndNotWhileADialogIsOpen()
        {
            using (var dir = new TempDir())
            {
                Invoke(new ObjProjectsPackage(), "Initialize");
                // Writing "two" changes the content and must raise the change event. The 500 ms
                // wait lets any notifications still pending for that write arrive before the watch
                // stops and the counter is reset.
                string elf = dir.File("app.elf", "one");
                var watcher = new ObjProjectsWatcher(elf);
                int changes = 0;
                watcher.OnFileChanged += () => Interlocked.Increment(ref changes);
                watcher.StartWatchingObjectFile();
                File.WriteAllText(elf, "two");
                Assert.True(SpinWait.SpinUntil(() => changes > 0, 5000));
                Thread.Sleep(500);
                watcher.StopWatchingObjectFile();

                // Further notifications as the file change service raises them.
                changes = 0;
                // Calls the private handler directly with a notification for the file, as the file
                // change service would.
                Action notified = () => Invoke(watcher, "FileChangeManager_FileChangedOnDisk", null, new FileChangedOnDiskEventArgs(elf));
                // The content is still the "two" the watcher last saw, so nothing is raised.
                notified();
                Assert.Equal(0, changes);
                File.WriteAllText(elf, "three");
                // While IsChangeEventFired is set, as when a dialog is open, the change to "three"
                // raises nothing. Once the flag is cleared, a further notice for "three" still
                // raises nothing, so the suppressed call already took in the new content. Only the
                // next real change, "four", raises exactly one event.
                ObjProjectsWatcher.IsChangeEventFired = true;
                notified();
                ObjProjectsWatcher.IsChangeEventFired = false;
                notified();
                Assert.Equal(0, changes);
                File.WriteAllText(elf, "four");
                notified();
                Assert.Equal(1, changes);
            }
        }

        /// <summary>
        /// The object file changes on disk: the watcher shows the reload dialog on a thread of its
        /// own. No (as Yes) reloads the project, whose recreation stops at the WPF remapper here
        /// and leaves it unloaded; Cancel leaves it open.
        /// </summary>
        [Fact]
        public void ReloadDialogReloadsUnlessCancelled()
        {
            using (var dir = new TempDir())
            {
                string elf = dir.Elf();
                Open(CreationTests.Create(CreationTests.Parameters(dir, elf, false)).ProjectFilePath);
                try
                {
                    // Cancel goes first because it keeps the project open for the second round,
                    // whereas No unloads it. Appending a zero byte changes the content each round.
                    foreach (DialogResult answer in new[] { DialogResult.Cancel, DialogResult.No })
                    {
                        File.AppendAllText(elf, "\0");
                        Form box = null;
                        Assert.True(SpinWait.SpinUntil(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault()) != null, 5000));
                        // The dialog's own thread must be in a single-threaded apartment, and
                        // box.Invoke runs the check on that thread.
                        Assert.Equal(ApartmentState.STA, box.Invoke(new Func<ApartmentState>(() => Thread.CurrentThread.GetApartmentState())));
                        // Setting DialogResult on the modal form closes it with that answer.
                        box.Invoke(new Action(() => box.DialogResult = answer));
                        // The flag clears once the watcher has handled the answer, so the project
                        // count is read only after that.
                        Assert.True(SpinWait.SpinUntil(() => !ObjProjectsWatcher.IsChangeEventFired, 10000));
                        Assert.Equal(answer == DialogResult.Cancel ? 1 : 0, HostSolution.Instance.Count);
                    }
                }
                finally
                {
                    HostSolution.Instance.Close(false);
                }
            }
        }

        /// <summary>
        /// The reload's steps before and after its recreation (which opens the WPF remapper): the
        /// open project's settings and file map are read back, and the tool settings restored.
        /// </summary>
        [Fact]
        public void ReloadReadsTheOpenProjectBack()
        {
            using (var dir = new TempDir())
            {
                // Linked parameters, so that IsLinkFile is read back as true.
                CreationParameters created = CreationTests.Parameters(dir, dir.Elf(), true);
                ObjProjectsNode node = Open(CreationTests.Create(created).ProjectFilePath);
                try
                {
                    // The two properties are set on the open project, and GetCurrentProjectInfo, a
                    // static method of the reloader, must read them back from it.
                    node.SetProjectProperty("RamSnippetAddress", "0x200");
                    node.SetProjectProperty("ProgFlashFromRam", "true");
                    var parameters = (CreationParameters)Invoke(typeof(ObjProjectReloader), "GetCurrentProjectInfo");
                    Assert.Equal("0x200", parameters.RamSnippetAddress);
                    Assert.Equal("true", parameters.ProgFlashFromRam);
                    Assert.Equal(created.ObjectFilePath, parameters.ObjectFilePath);
                    Assert.Equal("Blink", parameters.ProjectName);
                    Assert.Equal(created.ProjectParentFolderLocation, parameters.ProjectParentFolderLocation);
                    Assert.Equal("ATmega128", parameters.AVRDeviceName);
                    Assert.Equal(created.FolderCreationPattern, parameters.FolderCreationPattern);
                    Assert.True(parameters.IsLinkFile);
                    // The reloader hands back the node's own map instance, not a copy.
                    Assert.Same(node.ObjProjectFileMap, Invoke(typeof(ObjProjectReloader), "GetCurrentObjectFileToDiskFileMapperDictionary"));

                    // Restoring the tool settings writes the interface back into the project's
                    // avrtoolinterface property.
                    parameters.AvrToolInterface = "JTAG";
                    Invoke(typeof(ObjProjectReloader), "ResetToolInstanceInfo", parameters);
                    Assert.Equal("JTAG", node.GetProjectProperty("avrtoolinterface"));
                }
                finally
                {
                    HostSolution.Instance.Close(false);
                }
            }
        }

        [Fact]
        public void NodeCommandsAndDeletion()
        {
            using (var dir = new TempDir())
            {
                ObjProjectsNode node = Open(CreationTests.Create(CreationTests.Parameters(dir, dir.Elf(), false)).ProjectFilePath);
                try
                {
                    HierarchyNode folder = Nodes(node).OfType<ObjProjectsFolderNode>().First();
                    HierarchyNode file = Nodes(node).OfType<ObjProjectsFileNode>().First();
                    QueryStatusResult result;

                    // 0x111 is enabled on a folder and 0x112 on the project. In the other group,
                    // 1150 is supported but kept invisible.
                    Assert.Equal(VSConstants.S_OK, QueryStatus(folder, CommandSet, 0x111, out result));
                    Assert.Equal(QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED, result);
                    Assert.Equal(VSConstants.S_OK, QueryStatus(node, CommandSet, 0x112, out result));
                    Assert.Equal(QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED, result);
                    Assert.Equal(VSConstants.S_OK, QueryStatus(node, new Guid("2f423780-2df0-4fcc-83a2-538941037ae1"), 1150u, out result));
                    Assert.Equal(QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE, result);
                    // A standard command (Save) goes to the base, which does not support it here.
                    Assert.NotEqual(VSConstants.S_OK, QueryStatus(node, VSConstants.GUID_VSStandardCommandSet97, (uint)VSConstants.VSStd97CmdID.Save, out result));

                    // 0x112 opens the remapper view, a WPF window that cannot load here; another id goes to the base.
                    Exception e = Assert.ThrowsAny<Exception>(() => Invoke(node, "ExecCommandOnNode", CommandSet, 0x112u, 0u, IntPtr.Zero, IntPtr.Zero));
                    // The message names PresentationFramework, the WPF assembly that fails to load
                    // here.
                    Assert.Contains("PresentationFramework", e.Message);
                    // 0x113 falls through to the base handler, which does not return S_OK.
                    Assert.NotEqual(VSConstants.S_OK, Invoke(node, "ExecCommandOnNode", CommandSet, 0x113u, 0u, IntPtr.Zero, IntPtr.Zero));

                    // Neither removing a folder from the project nor deleting a file from disk is
                    // allowed.
                    Assert.False((bool)Invoke(folder, "CanDeleteItem", __VSDELETEITEMOPERATION.DELITEMOP_RemoveFromProject));
                    Assert.False((bool)Invoke(file, "CanDeleteItem", __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage));
                }
                finally
                {
                    HostSolution.Instance.Close(false);
                }
            }
        }

        [Fact]
        public void GeneralPageShowsAndWritesTheDebugFile()
        {
            using (var dir = new TempDir())
            {
                ObjProjectsNode node = Open(CreationTests.Create(CreationTests.Parameters(dir, dir.Elf(), false)).ProjectFilePath);
                try
                {
                    var page = new GeneralPropertyPage();
                    // The page is bound to the open project and activated without a parent window.
                    // DebugFile is then assembled from the output directory, name and extension.
                    page.SetObjects(1, new object[] { node });
                    page.Activate(IntPtr.Zero, null, 0);
                    Assert.Equal(Path.Combine(dir.Path, "app.elf"), page.DebugFile);

                    // The page is marked dirty as an edit in it would. Apply takes the name and
                    // the extension from the new path but leaves OutputDirectory at dir, not
                    // /elsewhere, and clears the dirty flag afterwards.
                    page.DebugFile = "/elsewhere/other.hex";
                    page.IsDirty = true;
                    Assert.Equal(VSConstants.S_OK, page.Apply());
                    Assert.Equal("other", node.GetProjectProperty("OutputFileName"));
                    Assert.Equal(".hex", node.GetProjectProperty("OutputFileExtension"));
                    Assert.Equal(dir.Path, node.GetProjectProperty("OutputDirectory"));
                    Assert.False(page.IsDirty);
                }
                finally
                {
                    HostSolution.Instance.Close(false);
                }
            }
        }
    }
}
