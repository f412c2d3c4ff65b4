// Stand-in for the IDE's project importer framework (ProjectImporter.Core / ProjectImport.Core):
// the conversion target contract and the settings an older project's import hands over.
using System.Collections.Generic;

namespace ProjectImporter.Core
{
    /// <summary>
    /// Declares the import contracts and settings as interfaces, empty classes and plain
    /// properties, with no behavior of their own.
    /// </summary>
    public interface IAVRSolution
    {
        Microsoft.VisualStudio.Shell.Interop.IVsSolution Solution { get; }
    }

    public interface IAsProjectConversionTarget
    {
        void CreateProject();
        void UpdateGeneralSettings(ProjectConfig.AVRStudio5GeneralSettings settings);
        void AddProjectToSolution();
    }
}

namespace ProjectImporter.Core.Framework
{
    public class ConversionSettings
    {
        public string ProjectName { get; set; }
        public string AvrStudioSolutionPath { get; set; }
        public string SourceProjectPath { get; set; }
    }
}

namespace ProjectImporter.Core.ProjectConfig
{
    public class AVRStudio5GeneralSettings
    {
        public string DeviceName { get; set; }
        public string ToolName { get; set; }
        public string ObjectFileName { get; set; }
    }

    public class AVRStudio5FileInformation { }
    public class AVRStudio5MemorySettings { }
    public class AVRStudio5ToolchainOptions { }
    public class AVRStudio5FileLevelSettings { }
    public class AVRStudio5ExternalMakeFileSettings { }
    public class AVRStudio5ProjectProperties { }
    public class AVRStudio5BuildDependencySettings { }
}

namespace ProjectImport.Core.Framework
{
    public class AvrStudio5ProjectLevelToolchainSettings { }
    public class AvrStudio5BuildEventsSettings { }
}
