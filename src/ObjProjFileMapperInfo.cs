using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Contains all the information required to store the possible mapping of the file with respect to object file and solution.
    /// </summary>
    public class ObjProjFileMapperInfo
    {
        /// <summary>
        /// Gets or sets fully qualified original file path the object file is pointing to. This is the path that the object file has recorded
        /// </summary>
        public string OrginalFilePathRecordedInObjectFile { get; set; }

        /// <summary>
        /// Gets or sets the alias file path. In our case, the original copied path in the project solution
        /// </summary>
        public string AliasSourceFilePath { get; set; }

        /// <summary>
        /// Gets or sets the relative file from the root. Used this to record any other file other than the source files alone.
        /// </summary>
        public string RelativeSourceFilePathInProject { get; set; }

        /// <summary>
        /// Gets or sets the common root path in <see cref="OrginalFilePathRecordedInObjectFile"/>
        /// </summary>
        public string RootDirectory { get; set; }

        /// <summary>
        /// Gets or sets the absolute source file path in project
        /// </summary>
        public string AbsoluteSourceFilePathInProject { get; set; }

        /// <summary>
        /// Gets or sets whether we finally have to remap this file or not.
        /// </summary>
        public bool ShouldRemapFile { get; set; }

        /// <summary>
        /// Gets or sets whether the file has to be used as link file or not
        /// </summary>
        public bool IsLinkFile { get; set; }

        /// <summary>
        /// Gets whether the file at <see cref="AliasSourceFilePath"/> exists on disk.
        /// </summary>
        public bool AliasSourceFilePathExists
        {
            get { return System.IO.File.Exists(AliasSourceFilePath); }
        }

    }
}
