// Stand-in for the IDE's project base extensions (Management.ProjectBaseEx and Project.Common):
// the project package and factory bases, and the file change service the package watches with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using HostStandIns;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.VsIde.AvrStudio.Project.Common;

namespace Teltarex.VsIde.AvrStudio.Project.Common
{
    /// <summary>
    /// The factory reports that it can create a project only for a file that exists. It creates the
    /// project by building the node, loading the file and returning the node's IUnknown, and never
    /// reports a cancel. FileChangeManager keeps one FileSystemWatcher per observed name, keyed
    /// case-insensitively, and ignores a repeated ObserveItem for the same name. It raises
    /// FileChangedOnDisk from the watcher's own threads on a change, on a creation, or on a rename
    /// onto the watched name.
    /// </summary>
    public class FileChangedOnDiskEventArgs : EventArgs
    {
        public FileChangedOnDiskEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    public abstract class ProjectPackageEx : Microsoft.VisualStudio.Shell.Package
    {
        /// <summary>Registers the factory with the host, which opens its project files through it.</summary>
        protected void RegisterProjectFactory(IVsProjectFactory factory)
        {
            HostSolution.RegisterProjectFactory(factory.GetType().GUID, factory);
        }
    }

    public abstract class ProjectFactoryEx : IVsProjectFactory
    {
        protected ProjectFactoryEx(Microsoft.VisualStudio.Shell.Package package)
        {
            Package = package;
        }

        protected Microsoft.VisualStudio.Shell.Package Package { get; private set; }

        protected abstract ProjectNode CreateProject();

        public int CanCreateProject(string pszFilename, uint grfCreateFlags, out int pfCanCreate)
        {
            pfCanCreate = File.Exists(pszFilename) ? 1 : 0;
            return VSConstants.S_OK;
        }

        /// <summary>Makes the node and has it load the project file.</summary>
        public int CreateProject(string pszFilename, string pszLocation, string pszName, uint grfCreateFlags, ref Guid iidProject, out IntPtr ppvProject, out int pfCanceled)
        {
            pfCanceled = 0;
            ProjectNode node = CreateProject();
            node.Load(pszFilename);
            ppvProject = Marshal.GetIUnknownForObject(node);
            return VSConstants.S_OK;
        }

        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            return VSConstants.S_OK;
        }

        public int Close()
        {
            return VSConstants.S_OK;
        }
    }

    /// <summary>Raises FileChangedOnDisk when an observed file is written, or another is renamed onto it.</summary>
    public class FileChangeManager
    {
        private readonly Dictionary<string, FileSystemWatcher> watchers = new Dictionary<string, FileSystemWatcher>(StringComparer.OrdinalIgnoreCase);

        public FileChangeManager(IServiceProvider serviceProvider)
        {
        }

        public event EventHandler<FileChangedOnDiskEventArgs> FileChangedOnDisk;

        public void ObserveItem(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || watchers.ContainsKey(fileName))
            {
                return;
            }
            var watcher = new FileSystemWatcher(Path.GetDirectoryName(Path.GetFullPath(fileName)), Path.GetFileName(fileName))
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName
            };
            watcher.Changed += (sender, e) => FileChangedOnDisk?.Invoke(this, new FileChangedOnDiskEventArgs(e.FullPath));
            watcher.Created += (sender, e) => FileChangedOnDisk?.Invoke(this, new FileChangedOnDiskEventArgs(e.FullPath));
            watcher.Renamed += (sender, e) =>
            {
                // A build may write the file under another name and rename it over this one.
                if (string.Equals(e.Name, watcher.Filter, StringComparison.OrdinalIgnoreCase))
                {
                    FileChangedOnDisk?.Invoke(this, new FileChangedOnDiskEventArgs(e.FullPath));
                }
            };
            watcher.EnableRaisingEvents = true;
            watchers[fileName] = watcher;
        }

        public void StopObservingItem(string fileName)
        {
            FileSystemWatcher watcher;
            if (fileName != null && watchers.TryGetValue(fileName, out watcher))
            {
                watcher.Dispose();
                watchers.Remove(fileName);
            }
        }
    }
}
