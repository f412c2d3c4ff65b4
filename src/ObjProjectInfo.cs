using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Used to hold the project information like the list of files that resulted from the conversion from the object file that contains the dwarf info.
    /// </summary>
    public class ObjProjectInfo
    {
        /// <summary>
        /// Contains the mappings between the alias file path to the new file paths.
        /// </summary>
        IDictionary<string, ObjProjFileMapperInfo> _objectFileToDiskFileMapper;

        /// <summary>
        /// Projects files that has been copied to newly created solution folder. 
        /// Note: This member is useful when we are creating new project. Not much use when we are updating the existing project.
        /// </summary>
        readonly IList<string> _projectFiles;

        /// <summary>
        /// Info to be used by the tool while launching
        /// </summary>
        public Dictionary<string, object> ToolInstanceInfo;

        #region Constructor

        /// <summary>
        /// Mapper keys ignore case, so paths differing only in case share one entry.
        /// </summary>
        public ObjProjectInfo()
        {
            _objectFileToDiskFileMapper = new Dictionary<string, ObjProjFileMapperInfo>(StringComparer.InvariantCultureIgnoreCase);
            _projectFiles = new List<string>();
        }

        #endregion

        #region Public Properties
        public string ProjectParentFolderLocation
        {
            get;
            internal set;
        }

        public string ProjectFolderPath
        {
            get;
            internal set;
        }

        public string ProjectName
        {
            get;
            internal set;
        }

        public string AvrDeviceName
        {
            get;
            internal set;
        }

        public string AvrToolName
        {
            get;
            internal set;
        }

        public string ObjectFilePath
        {
            get;
            internal set;
        }

        public string ProjectFilePath
        {
            get;
            internal set;
        }

        public string SolutionFilePath
        {
            get;
            internal set;
        }

        public Management.AvrProject Project
        {
            get;
            internal set;
        }

        public string UseGdb
        {
            get;
            internal set;
        }

        public string UseGdbCustomPath
        {
            get;
            internal set;
        }

        public string GdbCustomPath
        {
            get;
            internal set;
        }

        public string GdbStartupCommand
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the project files that has been copied to solution from the object file
        /// </summary>
        public IList<string> ProjectFiles
        {
            get { return _projectFiles; }
        }

        public IDictionary<string, ObjProjFileMapperInfo> ObjectFileToDiskFileMapper
        {
            get
            {
                return this._objectFileToDiskFileMapper;
            }

            private set
            {
                this._objectFileToDiskFileMapper = value;
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Rebuilds every mapping from _projectFiles and discards earlier alias and remap data.
        /// Each file starts as its own alias and is marked for remapping.
        /// </summary>
        internal void RebuildObjectFileToDiskFileMapper(CreationParameters creationParameters)
        {
            Management.AvrFilePathTree avrFilePathTree = new Management.AvrFilePathTree(_projectFiles,
                creationParameters.FolderCreationPattern);

            this._objectFileToDiskFileMapper.Clear();

            foreach (var objectFilePath in _projectFiles)
            {
                // The full path is the key, so relative entries in _projectFiles resolve against
                // the current directory.
                string diskFilePath = Path.GetFullPath(objectFilePath);

                var commonRootFolder = avrFilePathTree.GetRootFolder(diskFilePath);

                //trim extra '\\'
                var localRelativePath = diskFilePath.Substring(commonRootFolder.Length + 1,
                    diskFilePath.Length - commonRootFolder.Length - 1);

                string absoluteSolutionFilePath = Path.Combine(this.ProjectFolderPath, localRelativePath);

                ObjProjFileMapperInfo objProjFileMapperInfo = new ObjProjFileMapperInfo
                {
                    RootDirectory = commonRootFolder,
                    RelativeSourceFilePathInProject = localRelativePath,
                    OrginalFilePathRecordedInObjectFile = diskFilePath,
                    AbsoluteSourceFilePathInProject = absoluteSolutionFilePath,
                    AliasSourceFilePath = diskFilePath,
                    ShouldRemapFile = true,
                    IsLinkFile = creationParameters.IsLinkFile
                };

                this._objectFileToDiskFileMapper[diskFilePath] = objProjFileMapperInfo;
            }
        }

        /// <summary>
        /// Sets the alias file path for project file. Also prepare the data structure to hold possible 
        /// mapping of the file for further processing on files from the object file.
        /// </summary>
        /// <param name="orginalFilePath"></param>
        /// <param name="aliasFilePath"></param>
        internal void SetAliasFilePath(string orginalFilePath, string aliasFilePath)
        {
            // An unknown original path is ignored; no entry is created.
            if (this._objectFileToDiskFileMapper != null && this._objectFileToDiskFileMapper.ContainsKey(orginalFilePath))
            {
                this._objectFileToDiskFileMapper[orginalFilePath].AliasSourceFilePath = aliasFilePath;
            }
        }

        /// <summary>
        /// Copies only alias, remap and link flags for keys already present. New keys in the
        /// argument are not added, and the other fields are kept.
        /// </summary>
        internal void UpdateObjectFileToDiskFileMapper(IDictionary<string, ObjProjFileMapperInfo> objFileToDiskFileMapper)
        {
            if (this._objectFileToDiskFileMapper == null)
            {
                return;
            }

            //objFileToDiskFileMapper has full information
            //_objectFileToDiskFileMapper misses new data and is up-to-date only for some values

            //iterate over current obj to disk mapper (some data is allready valid)
            foreach (var pair in this._objectFileToDiskFileMapper)
            {
                if(objFileToDiskFileMapper.ContainsKey(pair.Key))
                {
                    //set the incomplete values from the full data
                    ObjProjFileMapperInfo objFileMapperTarget = pair.Value;
                    ObjProjFileMapperInfo objFileMapperSource = objFileToDiskFileMapper[pair.Key];

                    objFileMapperTarget.AliasSourceFilePath = objFileMapperSource.AliasSourceFilePath;
                    objFileMapperTarget.ShouldRemapFile = objFileMapperSource.ShouldRemapFile;
                    objFileMapperTarget.IsLinkFile = objFileMapperSource.IsLinkFile;
                }
            }
        }
        #endregion
    }
}
