/*
 * Watches one object file through the package's static FileChangeManager. It raises OnFileChanged
 * when a disk-change notification arrives and the file's MD5 hash differs from the last one it
 * recorded. The static IsChangeEventFired flag, set by the project node while its dialog is open,
 * mutes the event without stopping hash tracking. StartWatchingObjectFile and
 * StopWatchingObjectFile both observe and subscribe, so they must be called in pairs.
 */
using System.IO;
using System.Security.Cryptography;
using Teltarex.VsIde.AvrStudio.Project.Common;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    public class ObjProjectsWatcher
    {

        public static bool watchStarted = false;
        public delegate void ObjFileUpdatedEvents();
        public event ObjFileUpdatedEvents OnFileChanged;
        private readonly string _watchFileFullPath = string.Empty;
        /// <summary>
        /// Starts empty, so the first notification whose hash differs from it raises the event.
        /// </summary>
        private string _currentHashValueOfWatchFile = string.Empty;
        public static bool IsChangeEventFired = false;
        public ObjProjectsWatcher(string filename)
        {

            // The path is kept only if the file exists at construction; otherwise it stays empty.
            if (File.Exists(filename))
            {
                _watchFileFullPath = filename;
            }
        }

        public void StartWatchingObjectFile()
        {
            ObjProjectsPackage.FileChangeManager.ObserveItem(_watchFileFullPath);
            ObjProjectsPackage.FileChangeManager.FileChangedOnDisk += new System.EventHandler<FileChangedOnDiskEventArgs>(FileChangeManager_FileChangedOnDisk);
        }

        void FileChangeManager_FileChangedOnDisk(object sender, FileChangedOnDiskEventArgs e)
        {
            // The handler ignores the event arguments, so a notification for any observed item
            // rehashes this watcher's file.
            string newHashValueOfFile = ObjProjectUtilities.GetMD5HashValue(_watchFileFullPath);
            if (_currentHashValueOfWatchFile != newHashValueOfFile)
            {
                // The hash is stored before the mute check, so a change made while the dialog is
                // open is absorbed and not raised later.
                _currentHashValueOfWatchFile = newHashValueOfFile;
                if (OnFileChanged != null && !ObjProjectsWatcher.IsChangeEventFired)
                {
                    OnFileChanged();
                }
            }
        }
        public void StopWatchingObjectFile()
        {
            ObjProjectsPackage.FileChangeManager.StopObservingItem(_watchFileFullPath);
            // The method group compares equal to the delegate added in StartWatchingObjectFile, so
            // this removes that subscription.
            ObjProjectsPackage.FileChangeManager.FileChangedOnDisk -= FileChangeManager_FileChangedOnDisk;
        }

        
    }

}
