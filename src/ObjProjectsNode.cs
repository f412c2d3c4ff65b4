/*
 * Provides the project node for object-file projects, together with its package and a small
 * window-handle wrapper. As file nodes are created, the node maps each source path recorded in the
 * object file to the project file. On reload it passes that map to the debug context, starts
 * watching the object file and attaches the read-only handler. Close undoes those steps. A changed
 * object file, seen either by the watcher or by an MD5 mismatch when the solution opens, brings up
 * a modal dialog. The package registers the project factory, creates the static FileChangeManager
 * the watcher depends on, and runs Build.Cancel whenever a build begins.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Teltarex.Studio.Extensibility.Toolchain;
using Teltarex.Studio.Framework;
using Teltarex.Studio.Services;
using Teltarex.VsIde.AvrStudio.Debugging.DebugEngine;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.UI;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.View;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    public class ObjProjectsNode : AvrProjectNode
    {
        private ObjProjectsPackage _package;

        private ObjProjectsWatcher objProjectWatcher;

        /// <summary>
        /// Keys are original paths from the object file, compared case-insensitively under the
        /// invariant culture; a later node with the same path overwrites the earlier entry.
        /// </summary>
        private readonly IDictionary<string, ObjProjFileMapperInfo> _dictionaryObjProjectFileMappingInfo;

        private FileReadOnlyHandler _fileReadOnlyHandler;

        private bool _supportsProjectDesigner = true;
        private EnvDTE.SolutionEvents m_solutionEvents;
        /// <summary>
        /// Static, so it is shared by every node in the process; while it is set, no other project
        /// node creates a watcher.
        /// </summary>
        private static bool WatchInitiated;

        /// <summary>
        /// Static and never reset in this code, so the hash check and its dialog run at most once
        /// per process.
        /// </summary>
        private static bool HashValueChecked;
        /// <summary>
        /// Static; its HWnd is used later as the owner of the object-file change dialog.
        /// </summary>
        private static EnvDTE.Window _DTEMainWindow;

        public ObjProjectsNode(ObjProjectsPackage package)
        {
            _package = package;
            EntryPointName = "main";

            _dictionaryObjProjectFileMappingInfo = new Dictionary<string, ObjProjFileMapperInfo>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns the live dictionary, so the remapper dialog edits the same entries that
        /// CreateFileNode filled.
        /// </summary>
        public IDictionary<string, ObjProjFileMapperInfo> ObjProjectFileMap
        {
            get { return _dictionaryObjProjectFileMappingInfo; }
        }

        protected override void RemoveOutputFileGenerationProperties(AvrProjectConfig config)
        {
        }

        /// <summary>
        /// Hides the base property with new and makes the base provider reachable inside the
        /// assembly.
        /// </summary>
        internal new ConfigProvider ConfigProvider
        {
            get { return base.ConfigProvider; }
        }

        protected override void CreateDependenciesNode()
        {
        }
        public override void AddLanguageProperty()
        {
        }
        public override string GetLegacyToolchainName()
        {
            return string.Empty;
        }
        public override int ImageIndex
        {
            get { return -1; }
        }

        public override Guid ProjectGuid
        {
            get { return GuidList.GuidObjProjFactory; }
        }

        public override string ProjectType
        {
            get { return "ObjProjects"; }
        }

        protected override bool SupportsProjectDesigner
        {
            get { return _supportsProjectDesigner; }
            set { _supportsProjectDesigner = value; }
        }

        #region IProject Implementation

        // overridden so that we can just return, not throw
        protected override ReferenceContainerNode CreateReferenceContainerNode()
        {
            return null;
        }

        protected override Guid[] GetConfigurationDependentPropertyPages()
        {
            // No configuration-dependent pages; all four settings pages are listed as
            // configuration independent below.
            return new Guid[0];
        }

        protected override Guid[] GetConfigurationIndependentPropertyPages()
        {
            return new Guid[]{
                typeof(GeneralPropertyPage).GUID,
                typeof(AvrDeviceSettingsPage).GUID,
                typeof(DebugSettingsPage).GUID,
                typeof(AvrAdvancedSettingsPage).GUID
                };

        }

        protected override Guid[] GetPriorityProjectDesignerPages()
        {
            return new Guid[]{typeof(GeneralPropertyPage).GUID,
                typeof(AvrDeviceSettingsPage).GUID,
                typeof(DebugSettingsPage).GUID,
                typeof(AvrAdvancedSettingsPage).GUID
            };
        }

        public override void PrepareBuild(string config, bool cleanBuild)
        {
            // On a clean build the base preparation is skipped entirely.
            if (!cleanBuild)
            {
                base.PrepareBuild(config, cleanBuild);
            }
        }

        public override FileNode CreateFileNode(ProjectElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            try
            {
                // If building the specialised node throws, the catch falls back to a base file
                // node that is never added to the map.
                var fileNode = new ObjProjectsFileNode(this, item);
                var fileMapperInfo = new ObjProjFileMapperInfo
                {
                    OrginalFilePathRecordedInObjectFile = fileNode.FilePathFromObjectFile,
                    AliasSourceFilePath = fileNode.AliasFilePath,
                    AbsoluteSourceFilePathInProject = fileNode.Url,
                    ShouldRemapFile = true,
                    IsLinkFile = fileNode.IsLink()
                };

                // The indexer is used, not Add, so a duplicate recorded path replaces the entry
                // instead of throwing.
                _dictionaryObjProjectFileMappingInfo[fileMapperInfo.OrginalFilePathRecordedInObjectFile] = fileMapperInfo;
                return fileNode;
            }
            catch (Exception ex)
            {
                // The failure is reported with a warning code but error severity, and project load
                // continues.
                ATServiceProvider.StatusService.ReportStatus(new Status((int)StatusCode.Warning, StatusSeverity.Error, ex.Message));
                return base.CreateFileNode(item);
            }
        }

        protected override FolderNode CreateFolderNode(string path, ProjectElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            try
            {
                return new ObjProjectsFolderNode(this, path, element);
            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportStatus(new Status((int)StatusCode.Warning, StatusSeverity.Error, ex.Message));
                return base.CreateFolderNode(path, element);
            }
        }

        #endregion

        public override IToolchain GetCurrentToolchain()
        {
            return null;
        }
        protected override void AddDeviceComponents(bool newProject = false)
        {
            // Not used in ObjectFile Project
        }

        public override void SetDefaultFlavour()
        {
            //Not used in ObjectFile Project
        }
        protected override void ChangeDeviceComponents(string existingDevice, string newDevice)
        {
            // Not used in ObjectFile Project
        }
        protected override void UpgradeAllComponents()
        {
            // Not used in ObjectFile Project
        }

        public override void RefreshNavigationView(EnvDTE.vsBuildAction buildAction)
        {
            // Not used in ObjectFile Project
        }
        protected override ConfigProvider CreateConfigProvider()
        {
            return new ObjProjectsConfigProvider(this);
        }

        /// <summary>
        /// Once the items are loaded, the node follows the IDE's main window and solution events
        /// and starts its load-time services.
        /// </summary>
        protected override void Reload()
        {
            base.Reload();
            // The DTE automation object is fetched through the SDTE service.
            EnvDTE.DTE dte = ATServiceProvider.GetService<Microsoft.VisualStudio.Shell.Interop.SDTE, EnvDTE.DTE>();
            _DTEMainWindow = dte.MainWindow;
            m_solutionEvents = dte.Events.SolutionEvents;
            // The event source is kept in a field so it stays referenced while the Opened handler
            // is attached.
            m_solutionEvents.Opened += OnSolutionOpened;
            // Runs after base.Reload, so the map that CreateFileNode fills is complete before the
            // debug context reads it.
            OnLoadInitialization();
        }

        #region Debug Context Handling Methods
        private void OnLoadInitialization()
        {
            // The watcher starts first; if the object file is missing it throws, and neither the
            // debug context nor the read-only handler is set up.
            InitailizeObjFileWatcher();
            InitDebugContext();
            InitFileReadOnlyHandler();
        }

        private void InitDebugContext()
        {
            // The context is initialised before mappings are added, so every pair below goes into
            // the fresh context.
            ObjectFileDebugContext.InitializeDebugContext();

            foreach (KeyValuePair<string, ObjProjFileMapperInfo> kvp in _dictionaryObjProjectFileMappingInfo)
            {
                string originalFileNameRecordedInObjFile = kvp.Key;
                ObjProjFileMapperInfo mapperInfo = kvp.Value;
                // Each recorded path maps to the file's absolute path in the project.
                ObjectFileDebugContext.AddMappedSourceFilePath(originalFileNameRecordedInObjFile, mapperInfo.AbsoluteSourceFilePathInProject);
            }
        }
        #endregion

        public override int Close()
        {
            // The watcher, read-only handler and debug context are torn down before the base close runs.
            DisposeObjFileWathcer();
            FinalizeFileReadOnlyHandler();
            ObjectFileDebugContext.DisposeDebugContext();
            return base.Close();
        }
        internal void OnSolutionOpened()
        {
            //Block to prevent message box shows up every time when solution is loaded.
            CheckIfDebugFileChangedAndReload();
        }
        private void CheckIfDebugFileChangedAndReload()
        {
            // Guarded by the static flag, so only the first solution open in the process runs the
            // check.
            if (!HashValueChecked)
            {
                HashValueChecked = true;
                if (IsDebugFileHashValueChanged())
                {
                    // it takes few secounds before package specific hash value set to modified debug file after build and thread sleep is required for now.
                    Thread.Sleep(3000);
                    // Shown modal with no owner, unlike the dialog in OnObjectFileChanged.
                    var reloadFileUi = new FileModificationDetectedUI();
                    reloadFileUi.ShowModal();
                }
            }
        }

        private bool IsDebugFileHashValueChanged()
        {
            // The debug file path is the output directory joined with name plus extension, e.g.
            // "C:\p\Debug" and "app" + ".elf" give "C:\p\Debug\app.elf".
            string debugFile = Path.Combine(GetProjectProperty("OutputDirectory", true), GetProjectProperty("OutputFileName", true) + GetProjectProperty("OutputFileExtension", true));
            string oldMd5HashValue = GetProjectProperty("MD5HashValue");
            string newMd5HashValue = ObjProjectUtilities.GetMD5HashValue(debugFile);
            // A null or empty new hash counts as unchanged, so only a computed hash that differs
            // from the stored MD5HashValue reports a change.
            if (!string.IsNullOrEmpty(newMd5HashValue))
            {
                if (oldMd5HashValue != newMd5HashValue)
                {
                    return true;
                }
            }
            return false;
        }
        private void UpdateFileNodeMetadataFromMappingInfo()
        {
            ProcessNodes(this);
        }

        /// <summary>
        /// Depth-first recursive walk from the given node, visiting each child through FirstChild
        /// and NextSibling.
        /// </summary>
        private void ProcessNodes(HierarchyNode hierarchyNode)
        {
            if (hierarchyNode is ObjProjectsFileNode)
            {
                UpdateMetadataForFileNode((ObjProjectsFileNode)hierarchyNode);
            }

            for (HierarchyNode node = hierarchyNode.FirstChild; node != null; node = node.NextSibling)
            {
                ProcessNodes(node);
            }
        }
        private void UpdateMetadataForFileNode(ObjProjectsFileNode fileNode)
        {
            string path = fileNode.FilePathFromObjectFile;
            // Only nodes whose recorded path is a map key are updated; a null alias is written as
            // an empty AliasFilePath.
            if (_dictionaryObjProjectFileMappingInfo.ContainsKey(path))
            {
                string value = this._dictionaryObjProjectFileMappingInfo[path].AliasSourceFilePath;
                fileNode.ItemNode.SetMetadata("AliasFilePath", value ?? string.Empty);
            }
        }
        #region FileReadOnlyHandling
        private void InitFileReadOnlyHandler()
        {
            // Idempotent; a second call keeps the existing handler.
            if (_fileReadOnlyHandler == null)
            {
                _fileReadOnlyHandler = new FileReadOnlyHandler();
                // Site is assigned before subscribing to editor events.
                _fileReadOnlyHandler.Site = this.Site;
                _fileReadOnlyHandler.SubscribeEditorEvents();
            }
        }
        private void FinalizeFileReadOnlyHandler()
        {
            if (_fileReadOnlyHandler != null)
            {
                _fileReadOnlyHandler.UnSubscribeEditorEvents();
                // Cleared so a later initialisation creates and subscribes a new handler.
                _fileReadOnlyHandler = null;
            }
        }

        /// <summary>
        /// Setting this replaces the handler without calling SubscribeEditorEvents or
        /// UnSubscribeEditorEvents.
        /// </summary>
        public FileReadOnlyHandler fileReadOnlyHandler
        {
            get
            {
                return _fileReadOnlyHandler;
            }
            set
            {
                _fileReadOnlyHandler = value;
            }
        }
        #endregion

        #region Object File Watching

        private void InitailizeObjFileWatcher()
        {
            if (!WatchInitiated)
            {
                WatchInitiated = true;
                // Same path as in IsDebugFileHashValueChanged, built from the output directory,
                // name and extension properties.
                string objFile = Path.Combine(GetProjectProperty("OutputDirectory", true), GetProjectProperty("OutputFileName", true) + GetProjectProperty("OutputFileExtension", true));
                if (!File.Exists(objFile))
                {
                    // Thrown out of Reload with the missing path in the message.
                    throw new MissingFieldException("Failed to open project due to object file(" + objFile + ") is missing.");
                }
                this.objProjectWatcher = new ObjProjectsWatcher(objFile);
                this.objProjectWatcher.StartWatchingObjectFile();
                this.objProjectWatcher.OnFileChanged += OnObjectFileChanged;
            }
        }

        private void DisposeObjFileWathcer()
        {
            // The static flag is reset only when this node created a watcher; the watcher
            // reference itself is kept.
            if (this.objProjectWatcher != null)
            {
                this.objProjectWatcher.StopWatchingObjectFile();
                WatchInitiated = false;
            }
        }

        private void OnObjectFileChanged()
        {
            // Set before the dialog opens so the watcher stops raising OnFileChanged until it
            // closes; the watcher still records new hashes meanwhile.
            ObjProjectsWatcher.IsChangeEventFired = true;
            // The dialog runs on its own thread so the file-change callback returns at once; its
            // owner wraps the DTE main window handle.
            var t = new Thread(() =>
            {
                var modifyObjectFile = new FileModificationDetectedUI();
                modifyObjectFile.ShowModal(new MainWindow((int)_DTEMainWindow.HWnd));
                // Cleared only after the modal dialog returns, which re-enables notifications.
                ObjProjectsWatcher.IsChangeEventFired = false;
            });
            // Modal UI needs a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }
        #endregion

        /// <summary>
        /// Every command in the object-project command set is reported enabled. Command 1150 of the
        /// other group is reported supported but invisible, which hides it. Anything else goes to
        /// the base.
        /// </summary>
        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == ObjProjectsMenus.GuidObjProjectsCmdSet)
            {
                // Flags are OR-ed in, keeping any the caller already set.
                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                return VSConstants.S_OK;
            }

            var guidUpdateProjectContext = new Guid("2f423780-2df0-4fcc-83a2-538941037ae1");
            if (cmdGroup == guidUpdateProjectContext && cmd == 1150u)
            {
                result |= QueryStatusResult.SUPPORTED;
                result |= QueryStatusResult.INVISIBLE;
                return VSConstants.S_OK;
            }
            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd,
            uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == ObjProjectsMenus.GuidObjProjectsCmdSet)
            {
                // Only this command is handled; other commands in the set are reported enabled but
                // fall through to the base.
                if (cmd == (uint)ObjProjectsMenus.InvokeLaunchFileMapping)
                {
                    InvokeFileReMapperDialog();
                    //Invalidate the GetParent node to refresh alias location data in tool tip.
                    OnInvalidateItems(this);
                    return VSConstants.S_OK;
                }
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }
        private void InvokeFileReMapperDialog()
        {
            // If ProjectMgr is not an ObjProjectsNode, the command does nothing.
            var projMgr = ProjectMgr as ObjProjectsNode;
            if (projMgr != null)
            {
                // The dialog edits the live map; after it closes, alias paths are written into
                // each file node's AliasFilePath metadata.
                var objProjectRemapperView = new ObjProjectRemapperView(projMgr.ObjProjectFileMap);
                objProjectRemapperView.ShowModal();
                UpdateFileNodeMetadataFromMappingInfo();
            }
        }

    }

    /// <summary>
    /// Registers the package, the factory for .objproj and legacy .avrobjproj files, the menu
    /// resource and the four settings pages.
    /// </summary>
    [Guid(GuidList.GuidObjProjPkgString)]
    [ProvideLoadKey("Standard", "1.0", "AVR Studio Object File Debug Project", "Teltarex Corporation", 104)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideProjectFactory(typeof(ObjProjectsFactory), "ObjProjects", "Object Project Files (*.objproj);*.objproj;Legacy Object Projects Files(*.avrobjproj);*.avrobjproj", "objproj", "objproj;avrobjproj", @"ProjectTemplates", LanguageVsTemplate = "ObjProjects")]
    [ProvideMenuResource(1000, 1)]    
    [Microsoft.VisualStudio.Shell.ProvideObject(typeof(GeneralPropertyPage))]
    [Microsoft.VisualStudio.Shell.ProvideObject(typeof(DebugSettingsPage))]
    [Microsoft.VisualStudio.Shell.ProvideObject(typeof(AvrDeviceSettingsPage))]
    [Microsoft.VisualStudio.Shell.ProvideObject(typeof(AvrAdvancedSettingsPage))]
    public sealed class ObjProjectsPackage : ProjectPackageEx
    {
        /// <summary>
        /// Null until Initialize runs, so Initialize must run before any watcher calls
        /// StartWatchingObjectFile.
        /// </summary>
        public static FileChangeManager FileChangeManager
        {
            get
            {
                return _fileChangeManager;
            }
        }

        public ObjProjectsPackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }
       
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            // The project factory is registered before base.Initialize.
            base.RegisterProjectFactory(new ObjProjectsFactory(this));
            base.Initialize();
            // Static, so the most recently initialised package's manager is the one every watcher
            // uses.
            _fileChangeManager = new FileChangeManager(this);
            // Kept in a field so the build event source stays referenced while its handlers are
            // attached.
            _buildEvents = ATServiceProvider.GetService<Microsoft.VisualStudio.Shell.Interop.SDTE, EnvDTE.DTE>().Events.BuildEvents;
            _buildEvents.OnBuildBegin += OnSolutionBuildBegin;
            _buildEvents.OnBuildDone += OnSolutionBuildDone;
        }

        private void OnSolutionBuildBegin(EnvDTE.vsBuildScope Scope, EnvDTE.vsBuildAction Action)
        {
            EnvDTE.DTE dte = (EnvDTE.DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE));
            // Runs for every build start, whatever the scope or action.
            dte.ExecuteCommand("Build.Cancel", ""); //used to cancel specific configuration obj project build.
            if (Action == EnvDTE.vsBuildAction.vsBuildActionBuild)
            {
            }
        }

        private void OnSolutionBuildDone(EnvDTE.vsBuildScope Scope, EnvDTE.vsBuildAction Action)
        {
            if (Action == EnvDTE.vsBuildAction.vsBuildActionBuild)
            {
            }
        }

        private static FileChangeManager _fileChangeManager;
        private EnvDTE.BuildEvents _buildEvents;

    }
    /// <summary>
    /// Wraps a raw window handle as an IWin32Window so a WinForms modal dialog can take the IDE
    /// main window as owner.
    /// </summary>
    public class MainWindow : IWin32Window
    {
        int _handle;

        public MainWindow(int handle)
        {

            _handle = handle;
        }

        public IntPtr Handle
        {
            get
            {
                // A new IntPtr is built from the stored int on each read.
                return new IntPtr(_handle);
            }
        }

    }
}
