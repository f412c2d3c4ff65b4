// Stand-in for the managed project base the IDE's project types build on (namespace
// Microsoft.VisualStudio.Project). ProjectNode loads a project file's properties and items and
// builds the node tree through CreateFileNode/CreateFolderNode; only what the package uses is here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>OLECMDF flags a node reports for a command.</summary>
    [Flags]
    public enum QueryStatusResult
    {
        NOTSUPPORTED = 0,
        SUPPORTED = 1,
        ENABLED = 2,
        LATCHED = 4,
        NINCHED = 8,
        INVISIBLE = 16
    }

    public static class VsMenus
    {
        public static readonly Guid guidVsUIHierarchyWindowCmds = new Guid("60481700-078B-11D1-AAF8-00A0C9055A90");
    }

    /// <summary>One item of the project file, with its metadata.</summary>
    public class ProjectElement
    {
        private readonly Dictionary<string, string> metadata;

        public ProjectElement(ProjectNode project, string itemName, string include, Dictionary<string, string> metadata)
        {
            ItemName = itemName;
            Include = include;
            this.metadata = metadata ?? new Dictionary<string, string>();
        }

        public string ItemName { get; private set; }
        public string Include { get; private set; }

        /// <summary>Null when the item has no such metadata.</summary>
        public string GetMetadata(string name)
        {
            string value;
            return metadata.TryGetValue(name, out value) ? value : null;
        }

        public void SetMetadata(string name, string value)
        {
            metadata[name] = value;
        }
    }

    public abstract class HierarchyNode
    {
        protected HierarchyNode(ProjectNode root, ProjectElement element)
        {
            ProjectMgr = root;
            ItemNode = element;
        }

        public ProjectNode ProjectMgr { get; protected set; }
        public ProjectElement ItemNode { get; private set; }
        public HierarchyNode Parent { get; private set; }
        public HierarchyNode FirstChild { get; private set; }
        public HierarchyNode NextSibling { get; private set; }
        public virtual string Url { get; protected set; }
        public virtual int ImageIndex { get { return -1; } }

        /// <summary>
        /// Appends the node after the last sibling. The Visual Studio project base also checks the
        /// node's item id against the project's item map and raises the item-added hierarchy event;
        /// this stub only links the node into the tree.
        /// </summary>
        public void AddChild(HierarchyNode node)
        {
            node.Parent = this;
            if (FirstChild == null)
            {
                FirstChild = node;
                return;
            }
            HierarchyNode last = FirstChild;
            while (last.NextSibling != null)
            {
                last = last.NextSibling;
            }
            last.NextSibling = node;
        }

        protected virtual int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        protected virtual int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        protected virtual bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            return true;
        }

        public virtual void OnPropertyChanged(HierarchyNode node, int propid, uint flags)
        {
        }

        public virtual void OnInvalidateItems(HierarchyNode parent)
        {
        }

        public virtual int Close()
        {
            return VSConstants.S_OK;
        }
    }

    public class FileNode : HierarchyNode
    {
        public FileNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
            Url = Path.IsPathRooted(element.Include) ? element.Include : Path.Combine(root.ProjectFolder, element.Include);
        }

        protected virtual bool IsFileOnDisk(bool showMessage)
        {
            // showMessage is ignored here, so a missing file only gives false. The Visual Studio
            // project base also shows a message box in that case when showMessage is true.
            return File.Exists(Url);
        }
    }

    public class FolderNode : HierarchyNode
    {
        public FolderNode(ProjectNode root, string relativePath, ProjectElement element)
            : base(root, element)
        {
            Url = Path.Combine(root.ProjectFolder, relativePath);
        }
    }

    public class ReferenceContainerNode : HierarchyNode
    {
        public ReferenceContainerNode(ProjectNode root)
            : base(root, null)
        {
        }
    }

    public class ConfigProvider
    {
        public ConfigProvider(ProjectNode manager)
        {
        }
    }

    public abstract class ProjectNode : HierarchyNode, IVsHierarchy, IVsProject
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> projectObjects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<ProjectElement> items = new List<ProjectElement>();
        private ConfigProvider configProvider;

        protected ProjectNode()
            : base(null, null)
        {
            ProjectMgr = this;
        }

        public string FileName { get; private set; }
        public string ProjectFolder { get; private set; }
        public System.IServiceProvider Site { get; private set; }

        /// <summary>Raised when a property is set, so the open property pages can follow it.</summary>
        public event EventHandler<string> ProjectPropertyChanged;

        protected ConfigProvider ConfigProvider
        {
            get { return configProvider ?? (configProvider = CreateConfigProvider()); }
        }

        public virtual Guid ProjectGuid { get { return GetType().GUID; } }
        public virtual string ProjectType { get { return GetType().Name; } }
        protected virtual bool SupportsProjectDesigner { get; set; }

        public int SetSite(IOleServiceProvider site)
        {
            Site = site == null ? null : new Microsoft.VisualStudio.Shell.ServiceProvider(site);
            return VSConstants.S_OK;
        }

        /// <summary>Opens a project file: reads its properties and items, then builds the nodes.</summary>
        public void Load(string fileName)
        {
            FileName = Path.GetFullPath(fileName);
            ProjectFolder = Path.GetDirectoryName(FileName);
            Url = FileName;
            // The file is read as plain XML instead of being evaluated by MSBuild as in the Visual
            // Studio project base. Condition attributes are not checked, imports are not followed
            // and $(...) references stay as written, so a property set in two groups keeps the
            // later value.
            XDocument document = XDocument.Load(FileName);
            foreach (XElement property in document.Root.Elements().Where(e => e.Name.LocalName == "PropertyGroup").SelectMany(g => g.Elements()))
            {
                if (property.HasElements)
                {
                    projectObjects[property.Name.LocalName] = property.Elements().ToDictionary(e => e.Name.LocalName, e => (object)e.Value);
                }
                else
                {
                    properties[property.Name.LocalName] = property.Value;
                }
            }
            foreach (XElement item in document.Root.Elements().Where(e => e.Name.LocalName == "ItemGroup").SelectMany(g => g.Elements()))
            {
                items.Add(new ProjectElement(this, item.Name.LocalName, (string)item.Attribute("Include"), item.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value)));
            }
            Reload();
        }

        /// <summary>
        /// Builds the node tree: a folder node for each Folder item and for each folder a file lies
        /// in, and a file node for each Compile item, under its folder.
        /// </summary>
        protected virtual void Reload()
        {
            // Only Folder and Compile items become nodes here, and no reference container is
            // created. The Visual Studio project base's Reload also processes references and the
            // other file items.
            var folders = new Dictionary<string, HierarchyNode>(StringComparer.OrdinalIgnoreCase);
            foreach (ProjectElement item in items.Where(i => i.ItemName == "Folder"))
            {
                GetFolder(item.Include.TrimEnd('\\', '/'), item, folders);
            }
            foreach (ProjectElement item in items.Where(i => i.ItemName == "Compile"))
            {
                string path = item.GetMetadata("Link") ?? item.Include;
                string folder = Path.IsPathRooted(path) ? null : Path.GetDirectoryName(path);
                GetFolder(folder, null, folders).AddChild(CreateFileNode(item));
            }
        }

        private HierarchyNode GetFolder(string path, ProjectElement element, Dictionary<string, HierarchyNode> folders)
        {
            if (string.IsNullOrEmpty(path))
            {
                return this;
            }
            HierarchyNode folder;
            if (!folders.TryGetValue(path, out folder))
            {
                HierarchyNode parent = GetFolder(Path.GetDirectoryName(path), null, folders);
                folder = CreateFolderNode(path, element ?? new ProjectElement(this, "Folder", path, null));
                parent.AddChild(folder);
                folders[path] = folder;
            }
            return folder;
        }

        public virtual FileNode CreateFileNode(ProjectElement item)
        {
            return new FileNode(this, item);
        }

        protected virtual FolderNode CreateFolderNode(string path, ProjectElement element)
        {
            return new FolderNode(this, path, element);
        }

        protected virtual ConfigProvider CreateConfigProvider()
        {
            return new ConfigProvider(this);
        }

        protected virtual ReferenceContainerNode CreateReferenceContainerNode()
        {
            return new ReferenceContainerNode(this);
        }

        protected virtual Guid[] GetConfigurationDependentPropertyPages()
        {
            return new Guid[0];
        }

        protected virtual Guid[] GetConfigurationIndependentPropertyPages()
        {
            return new Guid[0];
        }

        protected virtual Guid[] GetPriorityProjectDesignerPages()
        {
            return new Guid[0];
        }

        public virtual void PrepareBuild(string config, bool cleanBuild)
        {
        }

        public string GetProjectProperty(string propertyName)
        {
            return GetProjectProperty(propertyName, true);
        }

        /// <summary>Null when the project has no such property.</summary>
        public virtual string GetProjectProperty(string propertyName, bool resetCache)
        {
            // resetCache is ignored. Values come straight from what Load read or
            // SetProjectProperty stored, with no re-evaluation as the Visual Studio project base
            // does when resetCache is true.
            string value;
            return properties.TryGetValue(propertyName, out value) ? value : null;
        }

        public virtual void SetProjectProperty(string propertyName, string propertyValue)
        {
            properties[propertyName] = propertyValue;
            ProjectPropertyChanged?.Invoke(this, propertyName);
        }

        public object GetProjectObject(string name)
        {
            object value;
            return name != null && projectObjects.TryGetValue(name, out value) ? value : null;
        }

        public void SetProjectObject(string name, object value)
        {
            projectObjects[name] = value;
        }

        public int GetMkDocument(uint itemid, out string pbstrMkDocument)
        {
            // itemid is ignored and the project file is always returned. The Visual Studio project
            // base instead returns the document of the node with that id and fails for an unknown
            // id.
            pbstrMkDocument = FileName;
            return VSConstants.S_OK;
        }

        // Members no job calls.
        public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie) { throw new NotImplementedException(); }
        public int GetCanonicalName(uint itemid, out string pbstrName) { throw new NotImplementedException(); }
        public int GetGuidProperty(uint itemid, int propid, out Guid pguid) { throw new NotImplementedException(); }
        public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested) { throw new NotImplementedException(); }
        public int GetProperty(uint itemid, int propid, out object pvar) { throw new NotImplementedException(); }
        public int GetSite(out IOleServiceProvider ppSP) { throw new NotImplementedException(); }
        public int ParseCanonicalName(string pszName, out uint pitemid) { throw new NotImplementedException(); }
        public int QueryClose(out int pfCanClose) { throw new NotImplementedException(); }
        public int SetGuidProperty(uint itemid, int propid, ref Guid rguid) { throw new NotImplementedException(); }
        public int SetProperty(uint itemid, int propid, object var) { throw new NotImplementedException(); }
        public int UnadviseHierarchyEvents(uint dwCookie) { throw new NotImplementedException(); }
        public int Unused0() { throw new NotImplementedException(); }
        public int Unused1() { throw new NotImplementedException(); }
        public int Unused2() { throw new NotImplementedException(); }
        public int Unused3() { throw new NotImplementedException(); }
        public int Unused4() { throw new NotImplementedException(); }
        public int IsDocumentInProject(string pszMkDocument, out int pfFound, VSDOCUMENTPRIORITY[] pdwPriority, out uint pitemid) { throw new NotImplementedException(); }
        public int OpenItem(uint itemid, ref Guid rguidLogicalView, IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame) { throw new NotImplementedException(); }
        public int GetItemContext(uint itemid, out IOleServiceProvider ppSP) { throw new NotImplementedException(); }
        public int GenerateUniqueItemName(uint itemidLoc, string pszExt, string pszSuggestedRoot, out string pbstrItemName) { throw new NotImplementedException(); }
        public int AddItem(uint itemidLoc, VSADDITEMOPERATION dwAddItemOperation, string pszItemName, uint cFilesToOpen, string[] rgpszFilesToOpen, IntPtr hwndDlgOwner, VSADDRESULT[] pResult) { throw new NotImplementedException(); }
    }

    /// <summary>Base of a project's property pages, called by the host as an IPropertyPage.</summary>
    public abstract class SettingsPage : Microsoft.VisualStudio.OLE.Interop.IPropertyPage
    {
        public string Name { get; set; }
        public ProjectNode ProjectMgr { get; private set; }
        /// <summary>
        /// Setting this only stores the flag. The Visual Studio project base's page also reports
        /// the dirty or clean state to its page site, which SetPageSite here does not keep.
        /// </summary>
        public bool IsDirty { get; set; }

        protected abstract void BindProperties();

        protected abstract int ApplyChanges();

        public virtual void SetObjects(uint cObjects, object[] ppunk)
        {
            ProjectMgr = cObjects > 0 ? ppunk[0] as ProjectNode : null;
        }

        public virtual void Activate(IntPtr hWndParent, Microsoft.VisualStudio.OLE.Interop.RECT[] pRect, int bModal)
        {
            BindProperties();
        }

        public int IsPageDirty()
        {
            return IsDirty ? VSConstants.S_OK : VSConstants.S_FALSE;
        }

        public int Apply()
        {
            return IsDirty ? ApplyChanges() : VSConstants.S_OK;
        }

        public void Deactivate() { }
        public void SetPageSite(Microsoft.VisualStudio.OLE.Interop.IPropertyPageSite pPageSite) { }
        public void GetPageInfo(Microsoft.VisualStudio.OLE.Interop.PROPPAGEINFO[] pPageInfo) { throw new NotImplementedException(); }
        public void Show(uint nCmdShow) { throw new NotImplementedException(); }
        public void Move(Microsoft.VisualStudio.OLE.Interop.RECT[] pRect) { throw new NotImplementedException(); }
        public void Help(string pszHelpDir) { throw new NotImplementedException(); }
        public int TranslateAccelerator(Microsoft.VisualStudio.OLE.Interop.MSG[] pMsg) { throw new NotImplementedException(); }
    }
}
