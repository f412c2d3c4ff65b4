// Stand-ins for the IDE's toolchain and navigation view contracts (Teltarex.Studio.Extensibility.Toolchain,
// Management.NavigationView): the data types a project hands to the navigation view.
using System.Collections.Generic;

namespace Teltarex.Studio.Extensibility.Toolchain
{
    /// <summary>
    /// Declares the navigation data as plain properties with no logic. Only AvrOutputNavigationInfo
    /// sets its absolute path through a method rather than a public setter.
    /// </summary>
    public interface IToolchain
    {
    }

    public class DependenciesNavigationViewData
    {
        public string File { get; set; }
        public string AbsolutePath { get; set; }
    }

    public class LabelsNavigationViewData
    {
        public string Name { get; set; }
    }

    public class OutputNavigationViewData
    {
        public string File { get; set; }
        public string AbsolutePath { get; set; }
    }

    public interface INavigationViewInformation
    {
        IList<DependenciesNavigationViewData> GetExternalDependencyFiles();
        IList<LabelsNavigationViewData> GetLabels();
        IList<OutputNavigationViewData> GetOutputFiles();
        string OutputDirectory { get; set; }
        string OutputFile { get; set; }
        string OutputType { get; set; }
        string ProjectName { get; set; }
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.Management.NavigationView
{
    public class AvrLabelsNavigationInfo
    {
    }

    public class AvrIncludesNavigationInfo
    {
    }

    public class AvrOutputNavigationInfo
    {
        public string File { get; set; }
        public string Project { get; set; }
        public string AbsoluteFilePath { get; private set; }

        public void SetAbsoluteFilePath(string path)
        {
            AbsoluteFilePath = path;
        }
    }

    public interface IAvrNavigationView
    {
        IList<AvrLabelsNavigationInfo> GetLables();
        IList<AvrIncludesNavigationInfo> GetIncludes();
        IList<AvrOutputNavigationInfo> GetOutputFiles();
        IList<AvrIncludesNavigationInfo> GetExternalDependencyFiles();
    }
}
