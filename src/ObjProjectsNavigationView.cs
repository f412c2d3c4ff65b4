using System;
using System.Collections.Generic;
using System.IO;
using Teltarex.VsIde.AvrStudio.Project.Management.NavigationView;
using Microsoft.VisualStudio.Project;
using Directory = System.IO.Directory;
using Path = System.IO.Path;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Implementation of Navigation view interface for object file projects.
    /// </summary>
    public class ObjProjectsNavigationView : IAvrNavigationView
    {
        #region Fields

        private EnvDTE.Project _project;
        /// <summary>
        /// Comes from the "OutputFile" project property; null if the property is not set.
        /// </summary>
        private string _outputFile = string.Empty;       // File name with extension
        private string _outputDirectory = string.Empty;  // E.g bin/Debug
        private string _projectName = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of the class <see cref="ObjProjectsNavigationView"/>.
        /// </summary>
        public ObjProjectsNavigationView(EnvDTE.Project project)
        {
            if (project == null)
            {
                // Initialize dereferences the project at once, so a null project is rejected
                // before any field is read.
                throw new Exception("Project cannot be null");
            }
            Project = project;
            Initialize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set only property for the project.
        /// </summary>
        public EnvDTE.Project Project
        {
            set { _project = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the labels from the generated elf file.
        /// </summary>
        public IList<AvrLabelsNavigationInfo> GetLables()
        {
            return new List<AvrLabelsNavigationInfo>();
        }

        /// <summary>
        /// Returns the include paths of the project (only project includes
        /// hard coded includes are not returned).
        /// </summary>
        public IList<AvrIncludesNavigationInfo> GetIncludes()
        {
            return new List<AvrIncludesNavigationInfo>();
        }

        /// <summary>
        /// All output files (.elf, .hex, .eep) generated for the project.
        /// </summary>
        public IList<AvrOutputNavigationInfo> GetOutputFiles()
        {
            // Object file projects expose a single output file; labels, includes and dependencies
            // are always empty lists.
            return new List<AvrOutputNavigationInfo>()
                {
                    GetOutputFileNavigationInfo()
                };
        }

        /// <summary>
        /// Get all the files that are used to create the output file.
        /// </summary>
        public IList<AvrIncludesNavigationInfo> GetExternalDependencyFiles()
        {
            return new List<AvrIncludesNavigationInfo>();
        }

        #region Private Methods

        /// <summary>
        /// Initializes all the properties of the output navigation view items.
        /// </summary>
        private void Initialize()
        {
            _projectName = _project.Name;
            _outputDirectory = GetProjectOutputDirectory();
            _outputFile = GetProjectOutputFile();
        }

        /// <summary>
        /// Get the Output directory of the project (e.g bin/Debug)
        /// </summary>
        private string GetProjectOutputDirectory()
        {
            // The output directory is the project folder plus the active configuration name, e.g.
            // "C:\Proj\App.objproj" with configuration "Debug" gives "C:\Proj\Debug".
            return Path.Combine(Path.GetDirectoryName(_project.FullName), _project.ConfigurationManager.ActiveConfiguration.ConfigurationName);
        }

        /// <summary>
        /// Get name of The output File of the project.
        /// </summary>
        private string GetProjectOutputFile()
        {
            // The output file name is read from the project node, so a project whose automation
            // object is not an ObjProjectsNode is rejected.
            var objproject = _project.Object as ObjProjectsNode;
            if (objproject == null)
            {
                throw new Exception("It cannot be null, it has to a objproject node");
            }
            return objproject.GetProjectProperty("OutputFile");
        }

        /// <summary>
        /// With an empty newExtension the stored output file name is used unchanged.
        /// </summary>
        private AvrOutputNavigationInfo GetOutputFileNavigationInfo(string newExtension = "")
        {
            var outputFile = new AvrOutputNavigationInfo();
            var file = _outputFile;
            if (!String.IsNullOrEmpty(newExtension))
            {
                // E.g. "app.elf" with ".hex" becomes "app.hex"; the directory stays the same.
                file = Path.ChangeExtension(_outputFile, newExtension);
            }
            outputFile.File = file;
            outputFile.Project = _projectName;
            // The absolute path joins the configuration directory with the file name, e.g.
            // "C:\Proj\Debug" and "app.elf" give "C:\Proj\Debug\app.elf".
            outputFile.SetAbsoluteFilePath(Path.Combine(_outputDirectory, file));
            return outputFile;
        }

        #endregion

        #endregion
    }
}
