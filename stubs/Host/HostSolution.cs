// Stand-in for the IDE host's solution (EnvDTE Solution/Projects/Project and IVsSolution).
// Only the members the package calls do anything; the rest throw NotImplementedException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace HostStandIns
{
    /// <summary>
    /// Stand-in for the IDE's solution, as the automation Solution/Projects and as IVsSolution:
    /// it opens project files through the registered project factories and keeps them in a list.
    /// </summary>
    public class HostSolution : EnvDTE.Solution, EnvDTE.Projects, IVsSolution
    {
        /// <summary>
        /// One shared instance serves as both the automation Solution and IVsSolution, so projects
        /// opened through one view are visible through the other.
        /// </summary>
        public static readonly HostSolution Instance = new HostSolution();

        private static readonly Dictionary<Guid, IVsProjectFactory> factories = new Dictionary<Guid, IVsProjectFactory>();
        private readonly List<HostProject> projects = new List<HostProject>();
        private string fullName = string.Empty;

        /// <summary>
        /// The IDE finds project factories through its registered project types. Here factories
        /// must be registered by code, and a second registration for the same GUID replaces the
        /// first.
        /// </summary>
        public static void RegisterProjectFactory(Guid projectType, IVsProjectFactory factory)
        {
            factories[projectType] = factory;
        }

        public int Count { get { return projects.Count; } }
        public string FullName { get { return fullName; } }
        public global::EnvDTE.Projects Projects { get { return this; } }

        /// <summary>DTE collections count from 1.</summary>
        public global::EnvDTE.Project Item(object index)
        {
            // The IDE's Projects.Item also accepts a project name. This stub accepts only a number
            // from 1 to Count: a name string throws FormatException, and 0 or a number above Count
            // throws ArgumentOutOfRangeException.
            return projects[Convert.ToInt32(index) - 1];
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return projects.GetEnumerator();
        }

        /// <summary>
        /// SaveFirst is ignored, so nothing is saved even when true. The list is copied because
        /// CloseSolutionElement removes each project from it during the loop.
        /// </summary>
        public void Close(bool SaveFirst)
        {
            foreach (HostProject project in projects.ToArray())
            {
                CloseSolutionElement(0, project.Object as IVsHierarchy, 0);
            }
            fullName = string.Empty;
        }

        /// <summary>
        /// grfCreateFlags is ignored, and no file is written here; only the name is set. The file
        /// is written by SaveSolutionElement.
        /// </summary>
        public int CreateSolution(string lpszLocation, string lpszName, uint grfCreateFlags)
        {
            Close(false);
            fullName = Path.Combine(lpszLocation, lpszName + "." + Teltarex.VsIde.AvrStudio.Project.Management.AvrSolution.SolutionExtension);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Opens the project file through the factory registered for the type, or with an empty
        /// type through the first factory that accepts the file.
        /// </summary>
        public int CreateProject(ref Guid rguidProjectType, string lpszMoniker, string lpszLocation, string lpszName, uint grfCreateFlags, ref Guid iidProject, out IntPtr ppProject)
        {
            ppProject = IntPtr.Zero;
            IVsProjectFactory factory = null;
            if (rguidProjectType != Guid.Empty)
            {
                factories.TryGetValue(rguidProjectType, out factory);
            }
            else
            {
                foreach (IVsProjectFactory candidate in factories.Values)
                {
                    int canCreate;
                    if (candidate.CanCreateProject(lpszMoniker, grfCreateFlags, out canCreate) == VSConstants.S_OK && canCreate != 0)
                    {
                        factory = candidate;
                        break;
                    }
                }
            }
            if (factory == null)
            {
                // A project type with no registered factory, or a file no factory accepts, gives
                // E_FAIL here, and the project list is left unchanged.
                return VSConstants.E_FAIL;
            }

            int canceled;
            int hr = factory.CreateProject(lpszMoniker, lpszLocation, lpszName, grfCreateFlags, ref iidProject, out ppProject, out canceled);
            if (hr != VSConstants.S_OK)
            {
                return hr;
            }
            projects.Add(new HostProject(Marshal.GetObjectForIUnknown(ppProject), lpszMoniker));
            return VSConstants.S_OK;
        }

        /// <summary>Writes the solution file: one line per project file.</summary>
        public int SaveSolutionElement(uint grfSaveOpts, IVsHierarchy pHier, uint docCookie)
        {
            // All three arguments are ignored: every call rewrites the whole file. The file is a
            // plain list of project paths, one per line, not the IDE's solution format. E_FAIL is
            // returned only when no solution has been created.
            if (string.IsNullOrEmpty(fullName))
            {
                return VSConstants.E_FAIL;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(fullName));
            File.WriteAllLines(fullName, projects.Select(p => p.FullName));
            return VSConstants.S_OK;
        }

        public int GetSolutionInfo(out string pbstrSolutionDirectory, out string pbstrSolutionFile, out string pbstrUserOptsFile)
        {
            pbstrSolutionDirectory = fullName.Length == 0 ? string.Empty : Path.GetDirectoryName(fullName);
            pbstrSolutionFile = fullName;
            // The IDE reports the user options file path here. This stub always returns an empty
            // string for it.
            pbstrUserOptsFile = string.Empty;
            return VSConstants.S_OK;
        }

        public int GetProjectEnum(uint grfEnumFlags, ref Guid rguidEnumOnlyThisType, out IEnumHierarchies ppenum)
        {
            // grfEnumFlags and the type filter are ignored: every open project that is an
            // IVsHierarchy is enumerated, whatever is asked for.
            ppenum = new HostHierarchyEnum(projects.Select(p => p.Object as IVsHierarchy).Where(h => h != null).ToList());
            return VSConstants.S_OK;
        }

        /// <summary>Closes (unloads) the project: the node is closed and leaves the list.</summary>
        public int CloseSolutionElement(uint grfCloseOpts, IVsHierarchy pHier, uint docCookie)
        {
            // Projects are matched by reference to pHier. grfCloseOpts is ignored, so nothing is
            // saved or prompted before the node is closed. An unknown hierarchy gives E_FAIL.
            HostProject project = projects.FirstOrDefault(p => p.Object == pHier);
            if (project == null)
            {
                return VSConstants.E_FAIL;
            }
            projects.Remove(project);
            pHier.Close();
            return VSConstants.S_OK;
        }

        // Members no job calls.
        public void SaveAs(string FileName) { throw new NotImplementedException(); }
        public global::EnvDTE.Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive) { throw new NotImplementedException(); }
        public global::EnvDTE.Project AddFromFile(string FileName, bool Exclusive) { throw new NotImplementedException(); }
        public void Open(string FileName) { throw new NotImplementedException(); }
        public void Remove(global::EnvDTE.Project proj) { throw new NotImplementedException(); }
        public void Create(string Destination, string Name) { throw new NotImplementedException(); }
        public global::EnvDTE.ProjectItem FindProjectItem(string FileName) { throw new NotImplementedException(); }
        public string ProjectItemsTemplatePath(string ProjectKind) { throw new NotImplementedException(); }
        public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
        public global::EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }
        public string FileName { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Properties Properties { get { throw new NotImplementedException(); } }
        public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string get_TemplatePath(string ProjectType) { throw new NotImplementedException(); }
        public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }
        public global::EnvDTE.AddIns AddIns { get { throw new NotImplementedException(); } }
        public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        public object ExtenderNames { get { throw new NotImplementedException(); } }
        public string ExtenderCATID { get { throw new NotImplementedException(); } }
        public bool IsOpen { get { throw new NotImplementedException(); } }
        public global::EnvDTE.SolutionBuild SolutionBuild { get { throw new NotImplementedException(); } }
        public string Kind { get { throw new NotImplementedException(); } }
        public int GenerateUniqueProjectName(string lpszRoot, out string pbstrProjectName) { throw new NotImplementedException(); }
        public int GetProjectOfGuid(ref global::System.Guid rguidProjectID, out global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy ppHierarchy) { throw new NotImplementedException(); }
        public int GetGuidOfProject(global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, out global::System.Guid pguidProjectID) { throw new NotImplementedException(); }
        public int AdviseSolutionEvents(global::Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents pSink, out uint pdwCookie) { throw new NotImplementedException(); }
        public int UnadviseSolutionEvents(uint dwCookie) { throw new NotImplementedException(); }
        public int GetProjectOfProjref(string pszProjref, out global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy ppHierarchy, out string pbstrUpdatedProjref, global::Microsoft.VisualStudio.Shell.Interop.VSUPDATEPROJREFREASON[] puprUpdateReason) { throw new NotImplementedException(); }
        public int GetProjrefOfProject(global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, out string pbstrProjref) { throw new NotImplementedException(); }
        public int GetProjectInfoOfProjref(string pszProjref, int propid, out object pvar) { throw new NotImplementedException(); }
        public int AddVirtualProject(global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, uint grfAddVPFlags) { throw new NotImplementedException(); }
        public int GetItemOfProjref(string pszProjref, out global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy ppHierarchy, out uint pitemid, out string pbstrUpdatedProjref, global::Microsoft.VisualStudio.Shell.Interop.VSUPDATEPROJREFREASON[] puprUpdateReason) { throw new NotImplementedException(); }
        public int GetProjrefOfItem(global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, uint itemid, out string pbstrProjref) { throw new NotImplementedException(); }
        public int GetItemInfoOfProjref(string pszProjref, int propid, out object pvar) { throw new NotImplementedException(); }
        public int GetProjectOfUniqueName(string pszUniqueName, out global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy ppHierarchy) { throw new NotImplementedException(); }
        public int GetUniqueNameOfProject(global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, out string pbstrUniqueName) { throw new NotImplementedException(); }
        public int GetProperty(int propid, out object pvar) { throw new NotImplementedException(); }
        public int SetProperty(int propid, object var) { throw new NotImplementedException(); }
        public int OpenSolutionFile(uint grfOpenOpts, string pszFilename) { throw new NotImplementedException(); }
        public int QueryEditSolutionFile(out uint pdwEditResult) { throw new NotImplementedException(); }
        public int GetProjectFactory(uint dwReserved, global::System.Guid[] pguidProjectType, string pszMkProject, out global::Microsoft.VisualStudio.Shell.Interop.IVsProjectFactory ppProjectFactory) { throw new NotImplementedException(); }
        public int GetProjectTypeGuid(uint dwReserved, string pszMkProject, out global::System.Guid pguidProjectType) { throw new NotImplementedException(); }
        public int OpenSolutionViaDlg(string pszStartDirectory, int fDefaultToAllProjectsFilter) { throw new NotImplementedException(); }
        public int AddVirtualProjectEx(global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, uint grfAddVPFlags, ref global::System.Guid rguidProjectID) { throw new NotImplementedException(); }
        public int QueryRenameProject(global::Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, string pszMkOldName, string pszMkNewName, uint dwReserved, out int pfRenameCanContinue) { throw new NotImplementedException(); }
        public int OnAfterRenameProject(global::Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, string pszMkOldName, string pszMkNewName, uint dwReserved) { throw new NotImplementedException(); }
        public int RemoveVirtualProject(global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, uint grfRemoveVPFlags) { throw new NotImplementedException(); }
        public int CreateNewProjectViaDlg(string pszExpand, string pszSelect, uint dwReserved) { throw new NotImplementedException(); }
        public int GetVirtualProjectFlags(global::Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, out uint pgrfAddVPFlags) { throw new NotImplementedException(); }
        public int GenerateNextDefaultProjectName(string pszBaseName, string pszLocation, out string pbstrProjectName) { throw new NotImplementedException(); }
        public int GetProjectFilesInSolution(uint grfGetOpts, uint cProjects, string[] rgbstrProjectNames, out uint pcProjectsFetched) { throw new NotImplementedException(); }
        public int CanCreateNewProjectAtLocation(int fCreateNewSolution, string pszFullProjectFilePath, out int pfCanCreate) { throw new NotImplementedException(); }
    }

    /// <summary>Enumerates the solution's project hierarchies.</summary>
    public class HostHierarchyEnum : IEnumHierarchies
    {
        private readonly IList<IVsHierarchy> hierarchies;
        private int position;

        public HostHierarchyEnum(IList<IVsHierarchy> hierarchies)
        {
            this.hierarchies = hierarchies;
        }

        public int Next(uint celt, IVsHierarchy[] rgelt, out uint pceltFetched)
        {
            pceltFetched = 0;
            while (pceltFetched < celt && position < hierarchies.Count)
            {
                rgelt[pceltFetched++] = hierarchies[position++];
            }
            return pceltFetched == celt ? VSConstants.S_OK : VSConstants.S_FALSE;
        }

        public int Reset()
        {
            position = 0;
            return VSConstants.S_OK;
        }

        // Members no job calls.
        public int Skip(uint celt) { throw new NotImplementedException(); }
        public int Clone(out global::Microsoft.VisualStudio.Shell.Interop.IEnumHierarchies ppenum) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Stand-in for an automation project (EnvDTE.Project) wrapping the project node the factory
    /// made, with its one active configuration.
    /// </summary>
    public class HostProject : EnvDTE.Project, EnvDTE.ConfigurationManager, EnvDTE.Configuration
    {
        private readonly object node;
        private readonly string fullName;

        public HostProject(object node, string fullName)
        {
            this.node = node;
            this.fullName = fullName;
        }

        public object Object { get { return node; } }
        public string FullName { get { return fullName; } }
        /// <summary>
        /// The name comes from the project file name without its extension. Setting the name throws
        /// instead of renaming the project.
        /// </summary>
        public string Name { get { return Path.GetFileNameWithoutExtension(fullName); } set { throw new NotImplementedException(); } }
        /// <summary>
        /// In the IDE, Kind is the project type GUID. Here it is the GUID of the node's .NET type,
        /// in braces.
        /// </summary>
        public string Kind { get { return node.GetType().GUID.ToString("B"); } }
        public global::EnvDTE.ConfigurationManager ConfigurationManager { get { return this; } }
        /// <summary>
        /// The project object itself serves as its configuration manager and its only
        /// configuration.
        /// </summary>
        public global::EnvDTE.Configuration ActiveConfiguration { get { return this; } }
        /// <summary>
        /// Always "Debug". No other configuration exists in this stub, whatever the project file
        /// defines.
        /// </summary>
        public string ConfigurationName { get { return "Debug"; } }
        global::EnvDTE.Projects global::EnvDTE.Project.Collection { get { throw new NotImplementedException(); } }
        global::EnvDTE.DTE global::EnvDTE.Project.DTE { get { throw new NotImplementedException(); } }
        string global::EnvDTE.Project.ExtenderCATID { get { throw new NotImplementedException(); } }
        object global::EnvDTE.Project.ExtenderNames { get { throw new NotImplementedException(); } }
        object global::EnvDTE.Project.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        global::EnvDTE.Properties global::EnvDTE.Project.Properties { get { throw new NotImplementedException(); } }
        int global::EnvDTE.ConfigurationManager.Count { get { throw new NotImplementedException(); } }
        global::EnvDTE.DTE global::EnvDTE.ConfigurationManager.DTE { get { throw new NotImplementedException(); } }
        System.Collections.IEnumerator global::EnvDTE.ConfigurationManager.GetEnumerator() { throw new NotImplementedException(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { throw new NotImplementedException(); }
        global::EnvDTE.Configuration global::EnvDTE.ConfigurationManager.Item(object index, string Platform) { throw new NotImplementedException(); }
        object global::EnvDTE.ConfigurationManager.Parent { get { throw new NotImplementedException(); } }
        global::EnvDTE.ConfigurationManager global::EnvDTE.Configuration.Collection { get { throw new NotImplementedException(); } }
        global::EnvDTE.DTE global::EnvDTE.Configuration.DTE { get { throw new NotImplementedException(); } }
        string global::EnvDTE.Configuration.ExtenderCATID { get { throw new NotImplementedException(); } }
        object global::EnvDTE.Configuration.ExtenderNames { get { throw new NotImplementedException(); } }
        object global::EnvDTE.Configuration.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        global::EnvDTE.Properties global::EnvDTE.Configuration.Properties { get { throw new NotImplementedException(); } }
        global::EnvDTE.vsConfigurationType global::EnvDTE.Configuration.Type { get { throw new NotImplementedException(); } }

        // Members no job calls.
        public void SaveAs(string NewFileName) { throw new NotImplementedException(); }
        public void Save(string FileName) { throw new NotImplementedException(); }
        public void Delete() { throw new NotImplementedException(); }
        public string FileName { get { throw new NotImplementedException(); } }
        public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.ProjectItems ProjectItems { get { throw new NotImplementedException(); } }
        public string UniqueName { get { throw new NotImplementedException(); } }
        public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }
        public global::EnvDTE.ProjectItem ParentProjectItem { get { throw new NotImplementedException(); } }
        public global::EnvDTE.CodeModel CodeModel { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Configurations ConfigurationRow(string Name) { throw new NotImplementedException(); }
        public global::EnvDTE.Configurations AddConfigurationRow(string NewName, string ExistingName, bool Propagate) { throw new NotImplementedException(); }
        public void DeleteConfigurationRow(string Name) { throw new NotImplementedException(); }
        public global::EnvDTE.Configurations Platform(string Name) { throw new NotImplementedException(); }
        public global::EnvDTE.Configurations AddPlatform(string NewName, string ExistingName, bool Propagate) { throw new NotImplementedException(); }
        public void DeletePlatform(string Name) { throw new NotImplementedException(); }
        public object ConfigurationRowNames { get { throw new NotImplementedException(); } }
        public object PlatformNames { get { throw new NotImplementedException(); } }
        public object SupportedPlatforms { get { throw new NotImplementedException(); } }
        public string PlatformName { get { throw new NotImplementedException(); } }
        public object Owner { get { throw new NotImplementedException(); } }
        public bool IsBuildable { get { throw new NotImplementedException(); } }
        public bool IsRunable { get { throw new NotImplementedException(); } }
        public bool IsDeployable { get { throw new NotImplementedException(); } }
        public global::EnvDTE.OutputGroups OutputGroups { get { throw new NotImplementedException(); } }
    }
}
