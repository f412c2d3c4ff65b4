/*
 * Supplies navigation-view data for an obj project: no dependencies, no labels, and one output
 * entry built from OutputFile and OutputDirectory. Those two must be set before GetOutputFiles is
 * called.
 */
using System.Collections.Generic;
using System.IO;
using Teltarex.Studio.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    class ObjNavigationView : INavigationViewInformation
    {
        public IList<DependenciesNavigationViewData> GetExternalDependencyFiles()
        {
            // An empty list is returned rather than null.
            return new List<DependenciesNavigationViewData>();
        }

        public IList<LabelsNavigationViewData> GetLabels()
        {
            return new List<LabelsNavigationViewData>();
        }

        public IList<OutputNavigationViewData> GetOutputFiles()
        {
            List<OutputNavigationViewData> outputFiles = new List<OutputNavigationViewData>();

            // Each call builds a fresh one-item list; if the properties are unset, the entry
            // carries null for both file and path.
            OutputNavigationViewData outputFile = new OutputNavigationViewData { File = OutputFile };
            outputFile.AbsolutePath = OutputDirectory;
            outputFiles.Add(outputFile);
            return outputFiles;
        }

        public string OutputDirectory
        {
            get;
            set;
        }

        public string OutputFile
        {
            get;
            set;
        }

        public string OutputType
        {
            get;
            set;
        }

        public string ProjectName
        {
            get;
            set;
        }
    }
}
