using EnvDTE;
using EnvDTE80;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Teltarex.AVRStudio.Branding.UsageExperiencePackage;
using Teltarex.Studio.Framework;
using Teltarex.Studio.Internal;
using Teltarex.Studio.Services;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.Wizard;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.View;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Utils.Windows;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Object File project creator class. Abstracts away
    /// the procedure of creating an object file project.
    /// </summary>
    public class ObjProjectsCreator : Microsoft.VisualStudio.Shell.Package
    {
        #region enums

        /// <summary>
        /// Identifies all possible errors during object file project creation.
        /// </summary>
        public enum ErrorCodes
        {
            //General Codes
            Suceess = 0,
            InvalidObjectFile = -100,

            AddingFileItemToProjNodeFailed = -99,
            ProjectNodeCreationFailed = -98,
            ProjectTemplateError = -97,
            ProjectCreationFailed = -96,
            NoProjectTemplateFolderFound = -95,
            NoObjProjectTemplateFound = -94,
            SettingProjectPropertiesFailed = -93,
            TargetSelectionFailed = -92,
            SolutionCreationFailed = -91
        }
        #endregion enums

        #region fields

        /// <summary>
        /// Package Creation parameters to use during package creation.
        /// </summary>
        private CreationParameters projectCreationParameters;

        /// <summary>
        /// Information about the project being created.
        /// </summary>
        private ObjProjectInfo _projectInfo;

        public bool IAmFromIntegrationTest = false;

        public string AliasFilePath { get; set; }

        #endregion fields

        #region properties

        /// <summary>
        /// Information about the project being created.
        /// </summary>
        public ObjProjectInfo ProjectInfo
        {
            get
            {
                return this._projectInfo;
            }
        }

        /// <summary>
        /// Gets or sets the object file source container interface. Can be used for mocking during tests.
        /// </summary>
        /// <value>
        /// The object file source container.
        /// </value>
        internal IObjectFileSourceContainer ObjectFileSourceContainer { get; set; }
        #endregion properties

        #region constructor

        /// <summary>
        /// Creates a new instance of the object file project creator engine
        /// </summary>
        /// <param name="creationParams">The creation parameters to use for generating the project.</param>
        public ObjProjectsCreator(CreationParameters creationParams)
        {
            projectCreationParameters = creationParams;
        }

        #endregion constructor

        #region public methods

        /// <summary>
        /// Initiates project creation. Calling this function is equivalent to 
        /// invoking the standard project creation process.
        /// </summary>
        public void CreateObjProject()
        {
            try
            {
                // Runs before anything is created, so a cancelled prompt leaves the current
                // solution open and nothing written to disk.
                if (!VerifyIfSolutionExistAndNeedToContinue())
                {
                    //User is prompted on close and save current solution, and if cancelled return
                    return;
                }
                AvrMRUListUpdater.ShowStartPage();
                // Construct the project wizard with the necessary data
                if (projectCreationParameters == null)
                {
                    projectCreationParameters = new CreationParameters();
                }

                // When the wizard is suppressed, the caller must already have filled in the
                // creation parameters, or CreateProjectInfo will throw on the first empty field.
                if (!projectCreationParameters.SuppressWizard && this.ShowProjectCreationWizard() == DialogResult.Cancel)
                {
                    return;
                }

                // Order matters: project info must exist before the files are read, the file map
                // must be built before remapping and copying, and the project file must be written
                // before the solution opens it.
                this.CreateProjectInfo();
                this.GetProjectFilesFromObjectFile();
                this.PerformRemappingAndFileCopy();

                this.CreateAndSaveObjProjectFile();
                this.CreateAndSaveObjProjectSolution();
                AvrMRUListUpdater.AddToProjectMruList(this._projectInfo.SolutionFilePath);
                var usageExperiencePackage = Teltarex.Studio.Services.ATServiceProvider.GetService<SMetricService, IMetricService>();
                if (usageExperiencePackage != null)
                {
                    usageExperiencePackage.LogAsync("project-create", new Dictionary<string, string>()
                        {
                            {"device", projectCreationParameters.AVRDeviceName},
                            {"obj_type", Path.GetExtension(projectCreationParameters.ObjectFilePath)?.Replace(".", "") ?? string.Empty },
                            {"type", "Object"},
                            {"files", _projectInfo.ProjectFiles.Count.ToString()},
                            {"project_id", _projectInfo.Project.ID},
                            {"id", MetricHelpers.GetMachineId() }
                        }); 
                }
            }
            catch (System.Exception ex)
            {
                // The wrapper keeps only the message of the caught exception and passes on its
                // inner exception, so the caught exception's own type and stack trace are not
                // carried along.
                throw new System.Exception(string.Format(Resources.CouldNotCreateProjectForObjectFile, ex.Message), ex.InnerException);
            }
        }

        /// <summary>
        /// Rebuilds the project file for an existing object file, carrying over the remapping from
        /// the previous map; no solution is created and nothing is logged.
        /// </summary>
        public void ReCreateObjProject(IDictionary<string, ObjProjFileMapperInfo> previousObjFileToDiskMapper)
        {
            try
            {
                this.CreateProjectInfo();
                this.GetProjectFilesFromObjectFile();
                // Must run after the file map is rebuilt and before copying, so the carried-over
                // remapping decides which disk files are copied.
                this.UpdateRemmapingUsingPrevConfig(previousObjFileToDiskMapper);
                this.PerformRemappingAndFileCopy();
                this.CreateAndSaveObjProjectFile();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(string.Format(Resources.CouldNotCreateProjectForObjectFile, e.Message), e.InnerException);
            }
        }

        /// <summary>
        /// Constructs the project file and saves the resulting project to file
        /// </summary>
        private void CreateAndSaveObjProjectFile()
        {
            string projectContent = GetProjectFileContent();

            //replace the $outputfileName$
            string outputFileName = Path.GetFileNameWithoutExtension(this._projectInfo.ObjectFilePath);
            projectContent = projectContent.Replace("$outputfileName$", outputFileName);

            string objFileExtension = System.IO.Path.GetExtension(this._projectInfo.ObjectFilePath);
            projectContent = projectContent.Replace("$outputfileExtension$", objFileExtension);

            string objOverrideProperties = string.Empty;

            // A tool type that is missing, null or empty leaves the placeholder replaced by an
            // empty string, so the placeholder never survives into the project file.
            if (projectCreationParameters.ToolInstanceInfo != null && projectCreationParameters.ToolInstanceInfo.ContainsKey("ToolType")
                && projectCreationParameters.ToolInstanceInfo["ToolType"] != null && projectCreationParameters.ToolInstanceInfo["ToolType"].ToString() != string.Empty)
            {
                // The tool type becomes an element name, so it is passed through Xmlify before
                // being used as a tag.
                string startingTagOfToolInstanceInfo = projectCreationParameters.ToolInstanceInfo["ToolType"].ToString().Xmlify();
                objOverrideProperties = "<" + startingTagOfToolInstanceInfo + ">";
                objOverrideProperties += projectCreationParameters.ToolInstanceInfo.ObjectToXmlString();
                objOverrideProperties += "</" + startingTagOfToolInstanceInfo + ">";
                projectContent = projectContent.Replace("$ToolInstanceInfo$", objOverrideProperties);
            }
            else
            {
                projectContent = projectContent.Replace("$ToolInstanceInfo$", objOverrideProperties);
            }

            // Get the project instance
            AvrProject objProject = new AvrProject(projectContent);

            // Expand the template parameters
            objProject.ExpandTemplateParameters(this.GetProjectTemplateMap());

            // The source tree is built from the map after remapping, so it reflects any aliases
            // the user chose.
            var sourceTree = ObjProjectUtilities.ConstructSourceTree(_projectInfo.ObjectFileToDiskFileMapper, projectCreationParameters);
            objProject.SetSourceTree(sourceTree);

            // set the project that is generated to the variables so that it is stored in the ProjectInfo handle
            this._projectInfo.Project = objProject;

            //Call save project file
            this.SaveObjProjectFile();
        }

        /// <summary>
        /// Constructs the solution that wraps the project and saves it as a .sln / .soln file.
        /// </summary>
        private void CreateAndSaveObjProjectSolution()
        {
            string solutionName = Path.GetFileNameWithoutExtension(_projectInfo.SolutionFilePath);
            string solutionPath = Path.GetDirectoryName(_projectInfo.SolutionFilePath);
            Microsoft.VisualStudio.Shell.Interop.IVsSolution solution;

            // Create a Solution
            if (projectCreationParameters.VsSolution == null)
            {
                // Get the service and ask it to create a solution
                // It would be _better_ if this were in the `ProjectMgr` framework, but we would need 
                // to know when we're creating a whole new thing, and not a new project from within a 
                // Solution Folder (which `projectCreationParameters.VsSolution` implies)

                solution = ATServiceProvider.GetService<Microsoft.VisualStudio.Shell.Interop.SVsSolution, Microsoft.VisualStudio.Shell.Interop.IVsSolution>();

                // Prepare to Create a Solution in Visual Studio - VS needs to know where to create it
                // first build a "solution file" path
                // grab the containing folder and use it to populate the `lpszLocation` param
                // then grab the filename w/o extension to populate the `lpszName` param
                if (solution.CreateSolution(solutionPath, solutionName, (uint)Microsoft.VisualStudio.Shell.Interop.__VSCREATESOLUTIONFLAGS.CSF_SILENT) != Microsoft.VisualStudio.VSConstants.S_OK)
                {
                    //Error creating solution
                    throw new System.Exception(Resources.FailedToCreateSolution);
                }
            }
            else
            {
                // Or grab an existing solution
                // We'll keep the logic for projects within Solution Folders intact, since it works well
                solution = projectCreationParameters.VsSolution;
            }

            // "activate"
            // ... and switch to UI Thread for this portion (cause Dispatcher; which is not VsDispatcher; needs it)
            if (System.Windows.Application.Current != null)
            {
                // The project is created on the WPF dispatcher thread when a WPF application
                // exists; without one, for example in tests, it runs on the calling thread.
                System.Windows.Application.Current.Dispatcher.Invoke((MethodInvoker)(() =>
                {
                    this.CreateProjectAndSaveSolutionHandler(solution);
                }));
            }
            else
            {
                this.CreateProjectAndSaveSolutionHandler(solution);
            }
        }
        private void CreateProjectAndSaveSolutionHandler(Microsoft.VisualStudio.Shell.Interop.IVsSolution solution)
        {
            Guid emptyGuid = Guid.Empty;
            IntPtr tempIp = IntPtr.Zero;

            //Call the solution to add the project			
            if (solution.CreateProject(ref emptyGuid, _projectInfo.ProjectFilePath, null, null,
                (uint)Microsoft.VisualStudio.Shell.Interop.__VSCREATEPROJFLAGS.CPF_OPENFILE, ref emptyGuid, out tempIp) != Microsoft.VisualStudio.VSConstants.S_OK)
            {
                //failed to add the project
                throw new System.Exception(Resources.CouldNotAddprojectToSolution);
            }

            if (solution.SaveSolutionElement((uint)Microsoft.VisualStudio.Shell.Interop.__VSSLNSAVEOPTIONS.SLNSAVEOPT_ForceSave, null, 0) !=
                Microsoft.VisualStudio.VSConstants.S_OK)
            {
                //saving the solution failed
                throw new System.Exception(Resources.FailedToSaveSolution);
            }
        }

        private void GetProjectFilesFromObjectFile()
        {
            if (this.ObjectFileSourceContainer == null)
            {
                this.ObjectFileSourceContainer = new ObjectFileSourceContainer();
            }

            if (System.IO.File.Exists(this._projectInfo.ObjectFilePath))
            {
                // Relative source paths from the object file are resolved against the object
                // file's folder; empty names are skipped.
                IEnumerable<string> sourceFiles = this.ObjectFileSourceContainer.GetObjectFileInfo(_projectInfo.ObjectFilePath, _projectInfo.AvrToolName).Select(
                    (ObjectFileInfo objFileInfo) => objFileInfo.FileName);
                string objectFileSourceDirectory = Path.GetDirectoryName(_projectInfo.ObjectFilePath);
                foreach (string file in sourceFiles)
                {
                    if (!string.IsNullOrEmpty(file))
                    {
                        _projectInfo.ProjectFiles.Add(!Path.IsPathRooted(file) ? System.IO.Path.Combine(objectFileSourceDirectory, file) : file);
                    }
                }
                // The file-to-disk map is rebuilt only after every project file has been added.
                _projectInfo.RebuildObjectFileToDiskFileMapper(projectCreationParameters);
            }
            else
            {
                Logger.LogError(new Status(15000, StatusSeverity.Error, "The object file " + _projectInfo.ObjectFilePath + " doesn't exist"));
                throw new System.Exception(Resources.CouldNotFindTheBaseObjectFile);
            }
        }

        /// <summary>
        /// Gets the object project file content.
        /// </summary>
        /// <returns></returns>
        private static string GetProjectFileContent()
        {
            // The resource name must match the embedded template's namespace and path exactly, or
            // the stream comes back null and reading fails.
            using (Stream objProjectFileTemplate = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Teltarex.VsIde.AvrStudio.Project.ObjProjects.Templates.Projects.ObjProjects.ObjProjects.objproj"))
            {
                string projectContent;
                using (StreamReader reader = new StreamReader(objProjectFileTemplate))
                {
                    projectContent = reader.ReadToEnd();
                }

                return projectContent;
            }
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Shows the project creation wizard.
        /// </summary>
        /// <returns>.</returns>
        private System.Windows.Forms.DialogResult ShowProjectCreationWizard()
        {
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.Cancel;

            // Construct the project wizard with the necessary data
            if (projectCreationParameters == null)
            {
                projectCreationParameters = new CreationParameters();
            }

            ObjProjectWizard projectCreationWizard = new ObjProjectWizard(projectCreationParameters);

            using (AvrProjectWizardHostForm<AvrWizardState> projectWizard = new AvrProjectWizardHostForm<AvrWizardState>() { Wizard = projectCreationWizard })
            {
                if (projectWizard.ShowModal(Win32Window.FromDteMainWindowHandle()) == DialogResult.OK)
                {
                    ObjProjectWizardState wizardState = projectCreationWizard.State as ObjProjectWizardState;

                    // Input has been gathered, fill in the blanks
                    if (wizardState != null)
                    {
                        projectCreationParameters.ObjectFilePath = wizardState.ObjectFilePath;
                        projectCreationParameters.ProjectName = wizardState.ProjectName;
                        projectCreationParameters.ProjectParentFolderLocation = wizardState.ProjectFolderLocation;
                        projectCreationParameters.AVRDeviceName = wizardState.Device;
                        // The tool name is always cleared after the wizard, so the $selectedtool$
                        // parameter expands to an empty string.
                        projectCreationParameters.AvrToolName = string.Empty;
                        projectCreationParameters.FolderCreationPattern = wizardState.FolderCreationPattern;
                        projectCreationParameters.IsLinkFile = wizardState.IsLinkFile;
                        result = DialogResult.OK;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Saves the obj project file.
        /// </summary>
        private void SaveObjProjectFile()
        {
            try
            {
                if (!System.IO.Directory.Exists(this._projectInfo.ProjectFolderPath))
                {
                    System.IO.Directory.CreateDirectory(this._projectInfo.ProjectFolderPath);
                }

                // The file is always truncated, so a null project leaves an empty project file
                // behind.
                using (StreamWriter projectWriter = new StreamWriter(this._projectInfo.ProjectFilePath, false))
                {
                    if (this._projectInfo.Project != null)
                    {
                        this._projectInfo.Project.Save(projectWriter);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Only the message is kept; the original exception is not passed as the inner
                // exception.
                throw new System.Exception(string.Format(Resources.CouldNotSaveProjectFile, e.Message));
            }
        }

        /// <summary>
        /// Gets the project template map used to expand project template parameters.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetProjectTemplateMap()
        {
            Dictionary<string, string> templateMap = new Dictionary<string, string>();
            if (this.projectCreationParameters != null)
            {
                templateMap.Add("$selecteddevice$", projectCreationParameters.AVRDeviceName);
                templateMap.Add("$selectedtool$", projectCreationParameters.AvrToolName);
                templateMap.Add("$outputfile$", System.IO.Path.GetFileName(projectCreationParameters.ObjectFilePath));
                templateMap.Add("$outputdirectory$", System.IO.Path.GetDirectoryName(projectCreationParameters.ObjectFilePath));
                // The hash of the object file is stored in the project, which ties the project to
                // the exact object file it was built from.
                templateMap.Add("$md5hashvalue$", ObjProjectUtilities.GetMD5HashValue(projectCreationParameters.ObjectFilePath));
                templateMap.Add("$rootfoldercreationpattern$", projectCreationParameters.FolderCreationPattern.ToString());
                templateMap.Add("$islinkfile$", projectCreationParameters.IsLinkFile.ToString());
                templateMap.Add("$Usegdb$", projectCreationParameters.UseGdb ?? "false");
                templateMap.Add("$UseGdbCustomPath$", projectCreationParameters.UseGdbCustomPath ?? "false");
                templateMap.Add("$GdbCustomPath$", projectCreationParameters.GdbCustomPath ?? string.Empty);
                templateMap.Add("$GdbStartupCommand$", projectCreationParameters.GdbStartupCommand ?? string.Empty);
                templateMap.Add("$deviceseries$", "none"); //Not required for object file projects. Put a dummy text so that parameter cannot be left empty.
            }

            return templateMap;
        }

        private static bool VerifyIfSolutionExistAndNeedToContinue()
        {
            DTE2 dte = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE)) as DTE2;
            // A missing DTE or an empty solution needs no prompt.
            if (dte == null || dte.Solution == null || dte.Solution.Count < 1)
            {
                return true;
            }

            var msgBoxResult = System.Windows.Forms.MessageBox.Show(Resources.PromptSaveAndCloseCurrentSolution,
                                               Resources.TitleMessageBoxSaveAndCloseCurrentSolution,
                                               MessageBoxButtons.OKCancel,
                                               MessageBoxIcon.Question);

            if (msgBoxResult == DialogResult.Cancel)
            {
                return false;
            }

            // Closing saves the current solution first, so unsaved edits are not lost.
            dte.Solution.Close(SaveFirst: true);

            return true;
        }

        private void CreateProjectInfo()
        {
            try
            {
                if (this.projectCreationParameters == null)
                {
                    throw new System.Exception(Resources.InvalidParametersSpecifiedForProjectCreation);
                }

                //Check if empty parameters have been given.
                ObjProjectsCreator.AssertValueSpecified(this.projectCreationParameters.ObjectFilePath, Resources.InvalidObjectFilePathInCreationParams);
                ObjProjectsCreator.AssertValueSpecified(this.projectCreationParameters.ProjectName, Resources.InvalidProjectNameInCreationParams);
                ObjProjectsCreator.AssertValueSpecified(this.projectCreationParameters.ProjectParentFolderLocation, Resources.InvalidProjectParentFolderLocationInCreationParams);
                ObjProjectsCreator.AssertValueSpecified(this.projectCreationParameters.AVRDeviceName, Resources.InvalidAvrDeviceNameInCreationParams);

                this._projectInfo = new ObjProjectInfo()
                {
                    ObjectFilePath = this.projectCreationParameters.ObjectFilePath,
                    ProjectName = this.projectCreationParameters.ProjectName,
                    ProjectParentFolderLocation = this.projectCreationParameters.ProjectParentFolderLocation,
                    AvrDeviceName = this.projectCreationParameters.AVRDeviceName,
                    AvrToolName = this.projectCreationParameters.AvrToolName,
                    ToolInstanceInfo = this.projectCreationParameters.ToolInstanceInfo,
                    UseGdb = this.projectCreationParameters.UseGdb,
                    UseGdbCustomPath = this.projectCreationParameters.UseGdbCustomPath,
                    GdbCustomPath = this.projectCreationParameters.GdbCustomPath,
                    GdbStartupCommand = this.projectCreationParameters.GdbStartupCommand
                };

                string projectFileName = string.Format(@"{0}.objproj", this.projectCreationParameters.ProjectName);
                // Project folder is Parent\Name\Name and the solution sits in Parent\Name; for
                // example, with parent C:\p and name X, the project is C:\p\X\X\X.objproj and the
                // solution is C:\p\X\X plus the solution extension.
                string solutionFolderPath = System.IO.Path.Combine(this.projectCreationParameters.ProjectParentFolderLocation, this.projectCreationParameters.ProjectName);
                this._projectInfo.ProjectFolderPath = System.IO.Path.Combine(solutionFolderPath, this.projectCreationParameters.ProjectName);
                this._projectInfo.ProjectFilePath = System.IO.Path.Combine(this._projectInfo.ProjectFolderPath, projectFileName);


                string solutionFileName = string.Format(@"{0}.{1}", this.projectCreationParameters.ProjectName, AvrSolution.SolutionExtension);
                this._projectInfo.SolutionFilePath = System.IO.Path.Combine(this.projectCreationParameters.ProjectParentFolderLocation, this.projectCreationParameters.ProjectName, solutionFileName);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(string.Format(Resources.CouldNotCreateProjectInfoFromCreationParams, e.Message), e.InnerException);
            }
        }

        private void PerformRemappingAndFileCopy()
        {
            // When the remapper dialog is shown, it returns before the copy below, so copying for
            // that path happens outside this method.
            if (!projectCreationParameters.SuppressRemapperDialog)
            {
                ObjProjectRemapperView remapper = new ObjProjectRemapperView(_projectInfo.ObjectFileToDiskFileMapper);

                if (remapper.CanShowRemapper)
                {
                    remapper.ShowModal();
                    return;
                }
            }
            else if (IAmFromIntegrationTest)
            {
                string firstFileInProject = _projectInfo.ProjectFiles.First();

                if (firstFileInProject != null && _projectInfo.ObjectFileToDiskFileMapper[_projectInfo.ProjectFiles.First()] != null)
                {
                    _projectInfo.ObjectFileToDiskFileMapper[_projectInfo.ProjectFiles.First()].AliasSourceFilePath = AliasFilePath;
                }
            }

            // Linked projects refer to the source files where they are; only non-linked projects
            // copy them into the project folder.
            if (!projectCreationParameters.IsLinkFile)
            {
                ObjProjectUtilities.CopyFilesToProjectDir(_projectInfo.ObjectFileToDiskFileMapper);
            }
        }

        private void UpdateRemmapingUsingPrevConfig(IDictionary<string, ObjProjFileMapperInfo>  input)
        {
            if (_projectInfo != null)
            {
                _projectInfo.UpdateObjectFileToDiskFileMapper(input);
            }
        }

        /// <summary>
        /// Asserts the value specified in the project creation parameters and
        /// throws an exception if nothing has been specified.
        /// </summary>
        /// <param name="inputField">The input field to check for.</param>
        /// <param name="errorReason">The error reason to report to the User if invalid parameters are passed.</param>
        private static void AssertValueSpecified(string inputField, string errorReason)
        {
            // Whitespace-only values count as not specified.
            if (string.IsNullOrEmpty(inputField) || string.IsNullOrEmpty(inputField.Trim()))
            {
                throw new System.Exception(errorReason);
            }
        }

        #endregion private methods
    }
}
