/*
 * Turns an imported project's object file into an obj project in the current solution; most
 * conversion steps of the interface do nothing here. UpdateGeneralSettings has to run before
 * AddProjectToSolution, because it fills the device name, object file path and source project
 * location that AddProjectToSolution reads. AddProjectToSolution then makes the object file path
 * absolute and checks that the file exists. If no device was given, it asks the user for one
 * through a modal wizard. It then builds CreationParameters and runs ObjProjectsCreator on the WPF
 * application's dispatcher.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell.Interop;
using ProjectImport.Core.Framework;
using ProjectImporter.Core;
using ProjectImporter.Core.Framework;
using ProjectImporter.Core.ProjectConfig;
using System.IO;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using EnvDTE;
using EnvDTE80;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;

    public class ObjectProjectConversionTarget : IAsProjectConversionTarget
    {
        /// <summary>
        /// These fields stay null until UpdateGeneralSettings copies them in.
        /// </summary>
        private string devicename;
        private string toolname;
        private string objectFileFullPath;
        private string projectLocation;
        /// <summary>
        /// Supplies the IVsSolution that is passed on to the project creator.
        /// </summary>
        private IAVRSolution solution = null;

        // -------------------------------------------------------------------
        public ConversionSettings ConversionSettings { get; private set; }

        /// <summary>
        /// Both arguments are stored as given; ConversionSettings later provides the project name,
        /// solution path and source project path.
        /// </summary>
        public ObjectProjectConversionTarget(IAVRSolution avrSolution, ConversionSettings conversionSettings)
        {
            this.solution = avrSolution;
            this.ConversionSettings = conversionSettings;
        }
        // -------------------------------------------------------------------
        public void CreateProject()
        {
        }

        /// <summary>
        /// Fixed choices: no wizard, virtual folders, and linked rather than copied files. The tool
        /// name, GDB and debugger options are not set here, so they stay null.
        /// </summary>
        private CreationParameters GetCreationParams()
        {
            return new CreationParameters
            {
                ObjectFilePath = this.objectFileFullPath,
                ProjectName = this.ConversionSettings.ProjectName,
                ProjectParentFolderLocation = this.ConversionSettings.AvrStudioSolutionPath,
                AVRDeviceName = this.devicename,
                SuppressWizard = true,
                FolderCreationPattern = RootFolderCreationPattern.VirtualFolder,
                IsLinkFile = true,
                VsSolution = this.solution.Solution
            };
        }
        // -------------------------------------------------------------------
        /// <summary>
        /// Updates the general settings
        /// </summary>
        /// <param name="settings"></param>
        public void UpdateGeneralSettings(AVRStudio5GeneralSettings settings)
        {
            this.devicename = settings.DeviceName;
            this.toolname = settings.ToolName;
            this.objectFileFullPath = settings.ObjectFileName;
            // Taken from ConversionSettings rather than from settings; its directory is the base
            // for a relative object file path.
            this.projectLocation = ConversionSettings.SourceProjectPath;
        }

        /// <summary>
        /// Updates the file information
        /// </summary>
        /// <param name="info"></param>
        public void UpdateFileInformation(AVRStudio5FileInformation info)
        {
        }

        /// <summary>
        /// Copies the files
        /// </summary>
        /// <param name="info"></param>
        public void CopyFiles(AVRStudio5FileInformation info)
        {
        }

        /// <summary>
        /// Add's the project to the solution
        /// Note: After this step, objectfilefullpath is made absolute if it already isn't
        /// </summary>
        public void AddProjectToSolution()
        {
            // A relative object file is resolved against the folder holding the source project:
            // with projectLocation C:\src\app\app.aps and object file default\app.elf, the result
            // is C:\src\app\default\app.elf.
            if (!Path.IsPathRooted(this.objectFileFullPath))
            {
                this.objectFileFullPath = Path.Combine(Path.GetDirectoryName(projectLocation), this.objectFileFullPath);
            }

            // Checked after resolution, so the message names the full path; nothing has been
            // created yet when this throws.
            if (!File.Exists(this.objectFileFullPath))
            {
                throw new FileNotFoundException(string.Format(@"The specified object file is not found in the specified 
                                                                location of the source project {0}", this.objectFileFullPath));
            }

            // Step1: GetDeviceNameFromWizard.
            if (this.devicename.Length == 0)
            {
                // Only an empty device name opens the wizard; cancelling it throws, so no creation
                // parameters are built.
                this.devicename = GetDeviceNameFromWizard();
            }

            // Step2: Create Solution.
            CreationParameters cParams = GetCreationParams();

            // The creator is built on the calling thread; only CreateObjProject is marshalled to
            // the dispatcher.
            ObjProjectsCreator objProjectCreator = new ObjProjectsCreator(cParams);
            // Dispatcher.Invoke is synchronous: the caller waits until the project is created, and
            // an exception from CreateObjProject is passed back to this method's caller.
            // MethodInvoker serves only as a parameterless delegate type.
            System.Windows.Application.Current.Dispatcher.Invoke(
                    new MethodInvoker(() => //Lambda Expression
                    {
                        objProjectCreator.CreateObjProject();
                    }));
        }

        /// <summary>
        /// Updates the configurations in the new project, creates the project properties
        /// </summary>
        /// <param name="settings"></param>
        public void UpdateConfigurationsInNewProject(AVRStudio5GeneralSettings settings)
        {
        }

        /// <summary>
        /// Updates the memory settings
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="settings"></param>
        public void UpdateMemorySettings(string configName, AVRStudio5MemorySettings settings)
        {
        }

        /// <summary>
        /// Updates the tool chain settings
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="settings"></param>
        public void UpdateToolChainSettings(string configName, AVRStudio5ToolchainOptions settings)
        {
        }

        /// <summary>
        /// Updates the file level settings
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="settings"></param>
        public void UpdateFileLevelSettings(string configName, AVRStudio5FileLevelSettings settings)
        {
        }

        /// <summary>
        /// Updates the external make file settings
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="settings"></param>
        public void UpdateExternalMakeFileSettings(string configName, AVRStudio5ExternalMakeFileSettings settings)
        {
        }

        /// <summary>
        /// Like the other empty steps in this class, this one takes no action for an obj project.
        /// </summary>
        public void ActionsAfterConfigurationDependentActivities(AVRStudio5ProjectProperties properties)
        {
        }

        /// <summary>
        /// Gets the device name from the wizard
        /// </summary>
        /// <returns></returns>
        private static string GetDeviceNameFromWizard()
        {
            // All device families are offered, and the chosen device is read back from this state
            // object.
            var wizardState = new Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions.AvrWizardState()
            {
                AllowedFamilies =
                    Teltarex.Studio.Services.Device.DeviceFamily.AllFamilies
            };

            var page = new DeviceSelectionWizardPage();
            var host = new AvrControlHost(wizardState, page);

            // ShowModal returns a nullable result; both null and false count as cancellation.
            bool? result = host.ShowModal();
            if (!result.HasValue || !result.Value)
            {
                throw new Exception("Device selection wizard cancelled by user");
            }

            // Reached only when the dialog closed with true.
            return wizardState.Device;
        }

        public void UpdateBuildDependencies(AVRStudio5BuildDependencySettings settings)
        {
        }

        public void UpdateProjectLevelToolchainSettings(AvrStudio5ProjectLevelToolchainSettings settings)
        {
        }

        public void UpdateBuildEventSettings(string configName, AvrStudio5BuildEventsSettings settings)
        {
        }

        /// <summary>
        /// Empty as well: no components are added for an obj project.
        /// </summary>
        public void AddComponent()
        {
        }
    }
}
