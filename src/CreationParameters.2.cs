using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Settings for creating a project from an object file; every property is a plain
    /// auto-property, so nothing here checks that a value is set or valid.
    /// </summary>
    public class CreationParameters
    {
        /**
         * \brief storeing the location of the objectFile.
         */
        public string ObjectFilePath
        {
            get;
            set;        
        }

        public string ProjectParentFolderLocation
        {
            get;
            set;
        }

        public string ProjectName
        {
            get;
            set;    
        }

        public string AVRDeviceName
        {
            get;
            set;
        }

        public string AvrToolName
        {
            get;
            set;
        }

        public bool SuppressWizard
        {
            get;
            set;
        }

        /// <summary>
        /// When true, the path remapper dialog is meant to be skipped; this class only stores the
        /// flag.
        /// </summary>
        public bool SuppressRemapperDialog
        {
            get;
            set;
        }

        public RootFolderCreationPattern FolderCreationPattern
        {
            get;
            set;
        }

        public IVsSolution VsSolution
        {
            get;
            set;
        }

        public Dictionary<string, object> ToolInstanceInfo
        {
            get;
            set;
        }

        public string AvrToolInterface
        {
            get;
            set;
        }
    }
}
