using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Teltarex.Studio.Services;
using Teltarex.Studio.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Project.AvrDevsManager;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    using Project = EnvDTE.Project;

    public class ObjProjectUtilities
    {
        public const string ProjectMetadataFilePathFromObjectFileElementName = "FilePathFromObjectFile";
        
        public const string ProjectMetadataAliasFilePathElementName = "AliasFilePath";

        /// <summary>
        /// Builds a flat tree in which every file and every folder is a direct child of the root,
        /// and folders are created empty; each folder appears once.
        /// </summary>
        public static SourceTree ConstructSourceTree(IList<string> projectFiles)
        {
            List<string> lstRelativeFoldersNames;
            var rootDir = GetRootDirectory(projectFiles);
            var lstRelativeFileNames = GetRelativeFileAndFolderNames(projectFiles, rootDir, out lstRelativeFoldersNames);
            var lstChildSourceNodes = new List<SourceNode>();
                
            foreach (var fileName in lstRelativeFileNames)
            {
                var fileNode = new FileNode(fileName);
                lstChildSourceNodes.Add(fileNode);
            }
            foreach (var folderName in lstRelativeFoldersNames)
            {
                var lstChildNodes = new List<SourceNode>();
                var folderNode = new FolderNode(folderName, lstChildNodes);
                lstChildSourceNodes.Add(folderNode);
            }
            return new SourceTree(lstChildSourceNodes);
        }

        /// <summary>
        /// Costructs the source tree.
        /// </summary>
        /// <param name="objectFileToDiskFileMapper">The object file to disk file mapper.</param>
        /// <param name="creationParameters">The creation parameters.</param>
        /// <returns></returns>
        public static SourceTree ConstructSourceTree(IDictionary<string, ObjProjFileMapperInfo> objectFileToDiskFileMapper, CreationParameters creationParameters)
        {
            var lstChildSourceNodes = new List<SourceNode>();

            foreach (var mapper in objectFileToDiskFileMapper)
            {
                var mappedDiskFilePath = mapper.Value;

                var fileNode = new FileNode(mappedDiskFilePath.RelativeSourceFilePathInProject);
                fileNode.FileMetadata[ProjectMetadataFilePathFromObjectFileElementName] = mappedDiskFilePath.OrginalFilePathRecordedInObjectFile;

                if (creationParameters.IsLinkFile)
                {
                    fileNode.IsLink = true;
                    fileNode.LinkPath = !string.IsNullOrEmpty(mappedDiskFilePath.AliasSourceFilePath)
                                            ? mappedDiskFilePath.AliasSourceFilePath
                                            : mappedDiskFilePath.OrginalFilePathRecordedInObjectFile;
                }

                fileNode.FileMetadata[ProjectMetadataAliasFilePathElementName] = mappedDiskFilePath.AliasSourceFilePath;

                lstChildSourceNodes.Add(fileNode);
            }

            var relativeFolderNames = GetRelativeFolderNames(objectFileToDiskFileMapper,
                creationParameters.FolderCreationPattern);
            foreach (var folderName in relativeFolderNames)
            {
                var lstChildNodes = new List<SourceNode>();
                var folderNode = new FolderNode(folderName, lstChildNodes);
                lstChildSourceNodes.Add(folderNode);
            }
            return new SourceTree(lstChildSourceNodes);
        }

        /// <summary>
        /// Paths of the following types are possible
        /// path<0> : \\server\share$\src\WrkArea\StartPage\StartPage.cs 
        /// path<1> : .\..\src\WrkArea\StartPage\StartPage.cs
        /// path<2> : StartPage.cs
        /// path<3> : H:\src\WrkArea\StartPage\StartPage.cs
        /// path<4> : C:\Code\Studio7\Main\src\WrkArea\StartPage\StartPage.cs
        /// path<5> : src\WrkArea\StartPage\StartPage.cs
        /// path<6> : \src\WrkArea\StartPage\StartPage.cs                                       
        /// Dictionary keys as above, relative paths from root as below
        /// path<0> : src\WrkArea\StartPage\StartPage.cs
        /// path<1> : src\WrkArea\StartPage\StartPage.cs
        /// path<2> : StartPage.cs
        /// path<3> : src\WrkArea\StartPage\StartPage.cs
        /// path<4> : src\WrkArea\StartPage\StartPage.cs
        /// path<5> : src\WrkArea\StartPage\StartPage.cs
        /// path<6> : src\WrkArea\StartPage\StartPage.cs
        /// </summary>
        /// <param name="objectFileToDiskFileMapper"></param>
        /// <param name="lstRelativeFileNames"></param>
        /// <param name="lstRelativeFolderNames"></param>
        private static void GetRelativeFileAndFolderNames(IDictionary<string, ObjProjFileMapperInfo> objectFileToDiskFileMapper
                                                                            ,out List<string> lstRelativeFileNames
                                                                            , out HashSet<string> lstRelativeFolderNames)
        {
            lstRelativeFileNames = new List<string>();
            lstRelativeFolderNames = new HashSet<string>();
            foreach (var map in objectFileToDiskFileMapper)
            {
                var mappedDiskFile = map.Value;
                var objFileName = map.Key;

                    
                var rootDir = string.Empty;
                if (!string.IsNullOrEmpty(mappedDiskFile.RootDirectory))
                {
                    rootDir = mappedDiskFile.RootDirectory;
                }
                else
                {
                    // With no root recorded, the drive root of the recorded path is used.
                    rootDir = Directory.GetDirectoryRoot(objFileName);
                }
                var fileInfo = new FileInfo(objFileName);

                // Cuts "rootDir\" from the full path, so rootDir must be a prefix of the full
                // path, for example rootDir "C:\a" and "C:\a\b\x.c" gives "b\x.c". A drive root
                // such as "C:\" already ends in a separator, so the extra character taken here
                // cuts the first letter of the name.
                var relPath = fileInfo.FullName.Substring(rootDir.Length + 1, fileInfo.FullName.Length - rootDir.Length - 1);
                    
                lstRelativeFileNames.Add(relPath);
                mappedDiskFile.RelativeSourceFilePathInProject = relPath;

                    
                // A relative path without '\' is a file at the root, so it adds no folder.
                if (relPath.Contains('\\'))
                {
                    var folderRelPath = fileInfo.DirectoryName.Substring(rootDir.Length + 1, fileInfo.DirectoryName.Length - rootDir.Length - 1);
                    if (!string.IsNullOrEmpty(folderRelPath))
                    {
                        lstRelativeFolderNames.Add(folderRelPath);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the relative folder names.
        /// </summary>
        /// <param name="objectFileToDiskFileMapper">The object file to disk file mapper.</param>
        /// <param name="rootCreationPattern">The root creation pattern.</param>
        /// <returns></returns>
        private static HashSet<string> GetRelativeFolderNames(IDictionary<string, ObjProjFileMapperInfo> objectFileToDiskFileMapper, RootFolderCreationPattern rootCreationPattern)
        {
            var lstRelativeFolders = new HashSet<string>();
            // The tree is built from every object file path so that each file's root folder is
            // chosen with all the others in view.
            var tree = new AvrFilePathTree(GetListOfObjectFiles(objectFileToDiskFileMapper), rootCreationPattern);
            foreach (var map in objectFileToDiskFileMapper)
            {
                var absPathOfObjFile = Path.GetFullPath(map.Key);
                var rootDir = tree.GetRootFolder(absPathOfObjFile);
                var relFilePath = ComputeRelativeFileNameFromRootDirectory(absPathOfObjFile, rootDir);
                if (relFilePath.Contains('\\'))
                {
                    var directoryName = Path.GetDirectoryName(absPathOfObjFile);
                    // The end index comes from the directory name but the text is taken from the
                    // full file path, so the result is the folder part after the root and may
                    // start with '\', which is stripped below.
                    var folderRelPath = absPathOfObjFile.Substring(rootDir.Length, directoryName.Length - rootDir.Length);
                    if (!string.IsNullOrEmpty(folderRelPath))
                    {
                        //Remove heading '\' if present
                        if (folderRelPath.StartsWith(@"\"))
                        {
                            folderRelPath = folderRelPath.Substring(1, folderRelPath.Length - 1);
                        }
                        lstRelativeFolders.Add(folderRelPath);
                    }
                }
            }
            return lstRelativeFolders;
        }

        /// <summary>
        /// Paths of the following types are possible
        /// path<0> : \\server\share$\src\WrkArea\StartPage\StartPage.cs 
        /// path<1> : .\..\src\WrkArea\StartPage\StartPage.cs
        /// path<2> : StartPage.cs
        /// path<3> : H:\src\WrkArea\StartPage\StartPage.cs
        /// path<4> : C:\Code\Studio7\Main\src\WrkArea\StartPage\StartPage.cs
        /// path<5> : src\WrkArea\StartPage\StartPage.cs
        /// path<6> : \src\WrkArea\StartPage\StartPage.cs 
        /// root dir will be :
        /// rootPath<0> : '' blank
        /// rootPath<1> : ''
        /// rootPath<2> : ''
        /// rootPath<3> : 'H:', but will be kept blank
        /// rootPath<4> : 'C:', but will be kept blank
        /// rootPath<5> : ''
        /// rootPath<6> : '' 
        /// So to compute relative file name we just need to cut away 'rootDir/'
        /// 
        /// </summary>
        /// <param name="fileNameRecordedInObjectFileFullPath"></param>
        /// <param name="rootDirectory"></param>
        /// <returns></returns>
        private static string ComputeRelativeFileNameFromRootDirectory(string fileNameRecordedInObjectFileFullPath, string rootDirectory)
        {
            var rootDirLength = 0;

            //If the root directory is a drive
            if (IsADrive(rootDirectory))
            {
                //+ 1 to remove the preceding '\'
                rootDirLength = rootDirectory.Length + 1;
            }

            // When the root is not a bare drive, rootDirLength stays 0 and the whole path is
            // returned, so the relative name only shortens for drive roots.
            var relativeFileName = fileNameRecordedInObjectFileFullPath.Substring(rootDirLength, fileNameRecordedInObjectFileFullPath.Length - rootDirLength);

            return relativeFileName;
        }

        /// <summary>
        /// Determines whether the specified path is a drive.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        ///   <c>true</c> if the specified path is a drive; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsADrive(string path)
        {
            var rootPath = Path.GetPathRoot(path);
            // Only a path equal to its own root counts as a drive, so "C:" and "C:\" match but
            // "C:\src" does not; an empty or null path matches because its root is the same value.
            if (path == rootPath)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the list of object files.
        /// </summary>
        /// <param name="objectFileToDiskFileMapper">The object file to disk file mapper.</param>
        /// <returns></returns>
        private static List<string> GetListOfObjectFiles(IDictionary<string, ObjProjFileMapperInfo> objectFileToDiskFileMapper)
        {
            var lstObjFiles = new List<string>();
            foreach (var map in objectFileToDiskFileMapper)
            {
                var absPathOfObjFile = Path.GetFullPath(map.Key);
                lstObjFiles.Add(absPathOfObjFile);
            }
            return lstObjFiles;
        }

        /// <summary>
        /// Gets the relative list.
        /// </summary>
        /// <param name="lstAbsoluteFileNames">The LST.</param>
        /// <param name="rootDir">The root dir.</param>
        /// <param name="lstRelativeFolderNames">The LST rel.</param>
        /// <returns></returns>
        private static List<string> GetRelativeFileAndFolderNames(IEnumerable<string> lstAbsoluteFileNames, string rootDir, out List<string> lstRelativeFolderNames)
        {
            var relFiles = new List<string>();
            lstRelativeFolderNames = new List<string>();
            foreach (var absFile in lstAbsoluteFileNames)
            {
                var fileInfo = new FileInfo(absFile);
                var relPath = fileInfo.FullName.Substring(rootDir.Length + 1, fileInfo.FullName.Length - rootDir.Length - 1);
                relFiles.Add(relPath);

                if (relPath.Contains('\\'))
                {
                    var folderRelPath = fileInfo.DirectoryName.Substring(rootDir.Length + 1, fileInfo.DirectoryName.Length - rootDir.Length - 1);
                    if (!string.IsNullOrEmpty(folderRelPath) && !lstRelativeFolderNames.Contains(folderRelPath))
                    {
                        lstRelativeFolderNames.Add(folderRelPath);
                    }
                }
            }
            return relFiles;
        }

        private static string GetRootDirectory(IList<string> lstFiles)
        {
            var rootDir = string.Empty;
            // With an empty list the root stays empty and the loop does nothing.
            if (lstFiles.Count > 0)
            {
                var fileInfo = new FileInfo(lstFiles[0]);
                rootDir = fileInfo.DirectoryName;
            }
            foreach (var fileName in lstFiles)
            {
                var fileInfo = new FileInfo(fileName);
                var rootPath = fileInfo.DirectoryName;
                // Shortens the root, a folder at a time, until this file's folder lies in it, so
                // the root is the folder common to all files (a drive root becomes "C:").
                while (rootDir.Length > 0 && !(rootPath + Path.DirectorySeparatorChar).StartsWith(rootDir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    rootDir = rootDir.Substring(0, Math.Max(rootDir.LastIndexOf(Path.DirectorySeparatorChar), 0));
                }
            }
            return rootDir;
        }

        /// <summary>
        /// Copies the files to project dir.
        /// </summary>
        /// <param name="objectFileToDiskFileMapper">The object file to disk file mapper.</param>
        public static void CopyFilesToProjectDir(IDictionary<string, ObjProjFileMapperInfo> objectFileToDiskFileMapper)
        {
            // Declared outside the loop so the catch block can name the file that failed; an entry
            // whose value is null is skipped.
            ObjProjFileMapperInfo mappedDiskFilePath = null;
            foreach (var mapper in objectFileToDiskFileMapper)
            {
                try
                {
                    mappedDiskFilePath = mapper.Value;
                    if (mappedDiskFilePath!=null && !mappedDiskFilePath.IsLinkFile)
                    {
                        //Copy from Alias path to project file path.
                        FileCopy(mappedDiskFilePath.AliasSourceFilePath, mappedDiskFilePath.AbsoluteSourceFilePathInProject);
                    }
                }
                catch (Exception ex)
                {
                    // report an error statusbar message mentioning the failed copy
                    // and go on with the remaining files.
                    ATServiceProvider.StatusService.ReportStatus(new Status(15000, StatusSeverity.Error,
                                                                            string.Format(Resources.CouldNotCopySourceFileFromAliasLocationToProjectFolder,
                                                                                          mappedDiskFilePath.AliasSourceFilePath,
                                                                                          mappedDiskFilePath.AbsoluteSourceFilePathInProject,
                                                                                          ex.Message),
                                                                            ex.InnerException));
                }
            }
        }

        /// <summary>
        /// Copies the file to a destination directory
        /// </summary>
        /// <param name="sourceFileName">Name and path to file</param>
        /// <param name="destFileName">Destination directory</param>
        public static void FileCopy(string sourceFileName, string destFileName)
        {
            if (String.IsNullOrEmpty(sourceFileName) || String.IsNullOrEmpty(destFileName))
            {
                return;
            }

            // We need only absolute file paths
            if (!Path.IsPathRooted(sourceFileName) || !Path.IsPathRooted(destFileName))
            {
                return;
            }

            // A source path that ends in a separator has no file name and is treated as an error.
            if (String.IsNullOrEmpty(Path.GetFileName(sourceFileName)))
            {
                throw new InvalidOperationException("Invalid file path : " + sourceFileName);    
            }

            var destDir = Path.GetDirectoryName(destFileName);
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            if (File.Exists(sourceFileName))
            {
                // Do not fail, if a file at destination needs overwrite.
                File.Copy(sourceFileName, destFileName, true);
            }
        }

        public static List<ObjectFileInfo> GetObjectFileInfo(string objectFilePath, string debugToolName)
        {
            var objectFileInfo = new List<ObjectFileInfo>();
            var service = ATServiceProvider.GetService<STargetService, ITargetService>();
            if (service != null)
            {
                List<KnownTool> tools = service.GetTools();

                // With no tool name given, the first known tool is used.
                if (String.IsNullOrEmpty(debugToolName) && tools.Count > 0)
                {
                    debugToolName = tools.First().ToolInfo.Type;
                }

                foreach (KnownTool tool in tools.Where(tool => tool != null))
                {
                    if (tool.ToolInfo.Type.Equals(debugToolName))
                    {
                        tool.GetLineNumberService().GetObjectFileInfo(objectFilePath, out objectFileInfo);
                        // Stops at the first tool of the matching type. If none matches or there
                        // is no target service, an empty list is returned.
                        break;
                    }
                }
            }
            return objectFileInfo;
        }

        /// <summary>
        /// Gets the default base folder for project creation.
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultBaseFolderForProjectCreation()
        {
            return DirectoryHelper.GetProjectsLocation();
        }

        /// <summary>
        /// Gets the default project name for project creation.
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultProjectNameForProjectCreation()
        {
            var baseFolder = GetDefaultBaseFolderForProjectCreation();
            
            if(!Directory.Exists(baseFolder))
            {
                Directory.CreateDirectory(baseFolder);
            }

            var isProjectNameUniqueInBaseFolder = false;
            var index = 1;
            var projectName = string.Empty;

            // Tries ObjProject1, ObjProject2 and so on and takes the first name with no folder in
            // the base folder; only folders are checked, not files with that name.
            while(!isProjectNameUniqueInBaseFolder)
            {
                var tempName = string.Format("ObjProject{0}", index);
                if(!Directory.Exists(Path.Combine(baseFolder, tempName)))
                {
                    isProjectNameUniqueInBaseFolder = true;
                    projectName = tempName;
                    break;
                }
                index++;
            }

            return projectName;
        }

        /// <summary>
        /// Gets the project file path.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns></returns>
        public static string GetProjectFilePath(IVsProject project)
        {
            var projectPath = string.Empty;

            //The itemid of root for a project is always VSDefines.VSITEMID.VSITEMID_ROOT.
            project.GetMkDocument(HierarchyConstants.VSITEMID_ROOT, out projectPath);
            
            return projectPath;
        }

        /// <summary>
        /// Gets the loaded projects.
        /// </summary>
        /// <value>
        /// The loaded projects.
        /// </value>
        public static IEnumerable<IVsProject> LoadedProjects
        {
            get
            {
                //Get solution
                IVsSolution solution = ShellServices.IVsSolution();
             
                //Get an enum for the projects
                IEnumHierarchies hierarchies = null;
                Guid guid = Guid.Empty;
                solution.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_LOADEDINSOLUTION, ref guid, out hierarchies);

                //loop through projects
                IVsHierarchy[] hierarchy = new IVsHierarchy[1];
                uint fetched = 0;
                hierarchies.Reset();

                // Fetches one hierarchy at a time and ends when the enumerator returns anything
                // but S_OK or yields nothing. The cast gives null for a hierarchy that is not an
                // IVsProject.
                while (hierarchies.Next(1, hierarchy, out fetched) == VSConstants.S_OK && fetched == 1)
                {
                    yield return hierarchy[0] as IVsProject;

                }               
            }
        }

        /// <summary>
        /// Gets the DTE project from vs project.
        /// </summary>
        /// <param name="vsProject">The vs project.</param>
        /// <returns></returns>
        public static Project GetDTEProjectFromVsProject(IVsProject vsProject)
        {
            if(vsProject==null)
            {
                throw new ArgumentNullException("vsProject");
            }

            Project dteProject = null;
            var projectPath = GetProjectFilePath(vsProject);

            if (!string.IsNullOrEmpty(projectPath))
            {
                var dteEnvironment = ShellServices.DTE();
                if (dteEnvironment != null)
                {
                    // Compares without case, and the loop goes on after a match, so the last
                    // project with that path wins.
                    foreach (Project existingProject in dteEnvironment.Solution.Projects)
                    {
                        if (string.Compare(existingProject.FullName, projectPath, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            dteProject = existingProject;
                        }
                    }
                }
            }
            return dteProject;
        }

        public static string GetMD5HashValue(string filePath)
        {
            var md5 = string.Empty;
            try
            {
                // The hash bytes become upper-case hex with the dashes removed; any failure
                // returns an empty string.
                md5 = BitConverter.ToString(FileContentHashCalculator.GetHasher().GetFileContentHashBytes(filePath)).Replace("-", "");
            }
            catch (Exception)
            {
                md5 = string.Empty;
            }
            return md5;
        }
    }
}
