/*
 * Rebuilds the currently loaded object-file debug project in place. It captures the project's
 * settings and its object-file-to-disk map, stops any running debug session, unloads the first
 * project in the solution, regenerates it through ObjProjectsCreator, reloads it, writes the
 * captured tool settings back and can then start debugging. The steps run in a fixed order under
 * one static lock. The stop, unload, reload and start helpers swallow their own exceptions, so
 * only failures from reading settings, from recreation or from writing settings back reach the
 * user's error dialog. Fixed one-second sleeps separate the IDE steps; no step waits on a
 * completion signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Teltarex.Studio.Services;
using Teltarex.Studio.Utilities.Shell;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{    
    public class ObjProjectReloader
    {
        /// <summary>
        /// Shared by every caller in the process: a second reload waits until the first has
        /// unloaded, recreated and reloaded the same first solution project.
        /// </summary>
        private static readonly object ReloadLock = new object();

        /// <summary>
        /// Settings and the file map are captured before the unload because both are read from the
        /// loaded project node. With startDebugging false, the sequence ends after the settings are
        /// written back.
        /// </summary>
        public static void ReloadObjProject(bool startDebugging= false)
        {
            lock(ReloadLock)
            {
                try
                {
                    // get Current project File Info
                    CreationParameters creationParameters = GetCurrentProjectInfo();

                    // get OBJ file to disk file map
                    IDictionary<string, ObjProjFileMapperInfo> objFileToDiskFileMapperDictionary = GetCurrentObjectFileToDiskFileMapperDictionary();
                                        
                    // Stop debugging if run or break mode
                    StopDebuggingIfInRunOrBreakMode();

                    // unload current Obj project
                    UnloadFirstProjectInSolution();

                    // recreate project
                    ObjProjectsCreator recreator = new ObjProjectsCreator(creationParameters);
                    // The map may be null here; any exception from the recreator is caught below
                    // and reported to the user.
                    recreator.ReCreateObjProject(objFileToDiskFileMapperDictionary);

                    // reload project
                    ReloadFirstProjectInSolution();

                    // reset tool current instance info for Teltarex ICE information are cached
                    ResetToolInstanceInfo(creationParameters);

                    // start debugging directly
                    if (startDebugging)
                    {
                        // Runs only after ResetToolInstanceInfo, so the restored tool settings are
                        // already on the reloaded project when debugging starts.
                        StartAndBreak();
                    }
                }
                catch (Exception ex)
                {
                    // Steps that already ran are not undone here: if recreation throws after the
                    // unload, no reload is attempted and the project stays unloaded. The inner
                    // exception travels with the status code 15000.
                    Status status = new Status(15000, StatusSeverity.Error, ex.Message, ex.InnerException);
                    status.InteractiveMessageTitle = "Open Object File For Debugging";
                    ATServiceProvider.StatusService.ReportStatusInteractive(status);
                    return;                   
                }
            }
        }

        /// <summary>
        /// Issues the IDE's start-and-break command after a one-second wait. If the DTE service is
        /// missing or the command fails, nothing happens and nothing is reported.
        /// </summary>
        private static void StartAndBreak()
        {
            try
            {
                // sleep for awhile to wait reload finished
                System.Threading.Thread.Sleep(1000);

                EnvDTE80.DTE2 dte = ATServiceProvider.GetService<SDTE, EnvDTE80.DTE2>();
                if(dte == null)
                {
                    return;
                }

                dte.ExecuteCommand("Debug.StartDebuggingAndBreak", "");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes to whatever project sits at index 1 of the solution after the reload, which this
        /// class treats as the recreated one. Each string property is written only when non-empty,
        /// so an empty captured value leaves the recreated project's own value in place. For
        /// example, PreserveEEPROM "" is skipped and "True" is set. A null node from
        /// GetFirstProject throws here, and ReloadObjProject reports that failure.
        /// </summary>
        private static void ResetToolInstanceInfo(CreationParameters  creationParameters)
        {
            ProjectNode first = GetFirstProject();

            // set project tool current instance information
            if (!String.IsNullOrEmpty(creationParameters.AvrToolName) && creationParameters.ToolInstanceInfo != null)
            {                
                // Restores, under the tool name as key, the dictionary that GetCurrentProjectInfo
                // read with GetProjectObject.
                first.SetProjectObject(creationParameters.AvrToolName, creationParameters.ToolInstanceInfo);
            }

            // set project property information
            if (!String.IsNullOrEmpty(creationParameters.AvrToolInterface))
            {
                first.SetProjectProperty("avrtoolinterface", creationParameters.AvrToolInterface);
            }

            if (!String.IsNullOrEmpty(creationParameters.PreserveEEPROM))
            {
                first.SetProjectProperty("preserveEEPROM", creationParameters.PreserveEEPROM);
            }

            if (!String.IsNullOrEmpty(creationParameters.KeepTimersRunning))
            {
                first.SetProjectProperty("KeepTimersRunning", creationParameters.KeepTimersRunning);
            }

            if (!String.IsNullOrEmpty(creationParameters.OverrideVtor))
            {
                first.SetProjectProperty("OverrideVtor", creationParameters.OverrideVtor);
            }

            if (!String.IsNullOrEmpty(creationParameters.OverrideVtorValue))
            {
                first.SetProjectProperty("OverrideVtorValue", creationParameters.OverrideVtorValue);
            }

            if (!String.IsNullOrEmpty(creationParameters.Eraseonlaunchrule))
            {
                first.SetProjectProperty("eraseonlaunchrule", creationParameters.Eraseonlaunchrule);
            }

            if (!String.IsNullOrEmpty(creationParameters.CacheFlash))
            {
                first.SetProjectProperty("CacheFlash", creationParameters.CacheFlash);
            }

            if (!String.IsNullOrEmpty(creationParameters.UncachedRange))
            {
                first.SetProjectProperty("UncachedRange", creationParameters.UncachedRange);
            }

            if (!String.IsNullOrEmpty(creationParameters.BootSegment))
            {
                first.SetProjectProperty("BootSegment", creationParameters.BootSegment);
            }

            if (!String.IsNullOrEmpty(creationParameters.ResetRule))
            {
                first.SetProjectProperty("ResetRule", creationParameters.ResetRule);
            }

            if (!String.IsNullOrEmpty(creationParameters.RamSnippetAddress))
            {
                first.SetProjectProperty("RamSnippetAddress", creationParameters.RamSnippetAddress);
            }

            if (!String.IsNullOrEmpty(creationParameters.ProgFlashFromRam))
            {
                first.SetProjectProperty("ProgFlashFromRam", creationParameters.ProgFlashFromRam);
            }
        }

        /// <summary>
        /// Throws if anything fails. If the last loaded project is not an ObjProjectsNode, it
        /// returns parameters with every field unset.
        /// </summary>
        private static CreationParameters GetCurrentProjectInfo()
        {
            CreationParameters creationParameters = new CreationParameters();
            IVsProject vsProject = null;
            try
            {
                IVsSolution solution = ShellServices.IVsSolution();
                
                string project, provname, slnfile;                
                solution.GetSolutionInfo(out project, out provname, out slnfile);

                // Keeps the last project in LoadedProjects. If the list is empty, vsProject stays
                // null and the next call throws.
                foreach (var obj in ObjProjectUtilities.LoadedProjects)
                {
                    vsProject = obj;
                }

                string pNameFromIVsProject = string.Empty;
                // The root item's document is the project file path; the project name and parent
                // folder are derived from it below.
                vsProject.GetMkDocument(VSConstants.VSITEMID_ROOT, out pNameFromIVsProject);

                // is Obj project
                ObjProjectsNode node = ObjProjectUtilities.GetDTEProjectFromVsProject(vsProject).Object as ObjProjectsNode;
                if (node != null)
                {
                    creationParameters.AVRDeviceName = node.GetProjectProperty("avrdevice");

                    creationParameters.AvrToolName = node.GetProjectProperty("avrtool");
                    // If the stored object is not a Dictionary<string, object>, this stays null
                    // and ResetToolInstanceInfo then skips restoring it.
                    creationParameters.ToolInstanceInfo = node.GetProjectObject(creationParameters.AvrToolName) as Dictionary<string, object>;

                    creationParameters.AvrToolInterface = node.GetProjectProperty("avrtoolinterface");

                    string objFileFolder = node.GetProjectProperty("OutputDirectory", true);
                    string objFileName = node.GetProjectProperty("OutputFileName", true) + node.GetProjectProperty("OutputFileExtension", true);
                    // The file name is a plain concatenation, so the extension property must carry
                    // its own dot. For example, folder "out", name "app" and extension ".elf" give
                    // out\app.elf.
                    creationParameters.ObjectFilePath = System.IO.Path.Combine(objFileFolder, objFileName);

                    string pattern = node.GetProjectProperty("RootFolderCreationPattern");
                    // Parsing ignores case; an empty or unknown pattern throws.
                    creationParameters.FolderCreationPattern = (Management.RootFolderCreationPattern)Enum.Parse(typeof(Management.RootFolderCreationPattern), pattern, true);

                    // Convert.ToBoolean on a string gives false for null, accepts "true" or
                    // "false" in any case, and throws FormatException for any other text. That
                    // exception propagates to ReloadObjProject.
                    creationParameters.IsLinkFile = Convert.ToBoolean(node.GetProjectProperty("IsObjLinkFile"));

                    creationParameters.UseGdb = node.GetProjectProperty("UseGdb");
                    creationParameters.UseGdbCustomPath = node.GetProjectProperty("UseGdbCustomPath");
                    creationParameters.GdbCustomPath = node.GetProjectProperty("GdbCustomPath");
                    creationParameters.GdbStartupCommand = node.GetProjectProperty("GdbStartupCommand");

                    // extract some from project path
                    creationParameters.ProjectName = System.IO.Path.GetFileNameWithoutExtension(pNameFromIVsProject);                                        
                    // Climbs three directory levels from the project file. For example,
                    // root\sln\proj\App.cproj gives root\sln\proj, then root\sln, then root as the
                    // parent folder location.
                    string temp = System.IO.Path.GetDirectoryName(pNameFromIVsProject);
                    temp = System.IO.Path.GetDirectoryName(temp);
                    creationParameters.ProjectParentFolderLocation = System.IO.Path.GetDirectoryName(temp);

                    // EraseOnLaunch UI property
                    creationParameters.PreserveEEPROM = node.GetProjectProperty("preserveEEPROM");
                    creationParameters.KeepTimersRunning = node.GetProjectProperty("KeepTimersRunning");
                    creationParameters.OverrideVtor = node.GetProjectProperty("OverrideVtor");
                    creationParameters.OverrideVtorValue = node.GetProjectProperty("OverrideVtorValue");
                    creationParameters.Eraseonlaunchrule = node.GetProjectProperty("eraseonlaunchrule");
                    creationParameters.CacheFlash = node.GetProjectProperty("CacheFlash"); 
                    creationParameters.UncachedRange = node.GetProjectProperty("UncachedRange");

                    creationParameters.BootSegment = node.GetProjectProperty("BootSegment");
                    creationParameters.ResetRule = node.GetProjectProperty("ResetRule");
                    creationParameters.RamSnippetAddress = node.GetProjectProperty("RamSnippetAddress");
                    creationParameters.ProgFlashFromRam = node.GetProjectProperty("ProgFlashFromRam");
                }
            }
            catch
            {
                // Reported by the caller before anything is unloaded.
                throw;
            }

            return creationParameters;
        }

        /// <summary>
        /// Returns the map of the last loaded project. It returns null when that project is not an
        /// ObjProjectsNode, when no automation object is found, or when any step throws.
        /// </summary>
        private static IDictionary<string, ObjProjFileMapperInfo> GetCurrentObjectFileToDiskFileMapperDictionary()
        {
            IVsProject vsProject = null;
            try
            {
                // Picks the last entry, the same choice GetCurrentProjectInfo makes, so the
                // settings and the map come from one project.
                foreach (var obj in ObjProjectUtilities.LoadedProjects)
                {
                    vsProject = obj;
                }
                EnvDTE.Project automationObject = ObjProjectUtilities.GetDTEProjectFromVsProject(vsProject);
                ObjProjectsNode node = null;
                if (automationObject != null)
                {
                    node = automationObject.Object as ObjProjectsNode;                    
                }

                if(node != null)
                {
                    return node.ObjProjectFileMap;
                }
                return null;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unloads the project at index 1 of the DTE solution, which is not necessarily the last
        /// entry of LoadedProjects that the settings came from. Failures are swallowed, so
        /// recreation still proceeds after a failed unload.
        /// </summary>
        private static void UnloadFirstProjectInSolution()
        {            
            try
            {
                IVsSolution sln = ATServiceProvider.GetService<Microsoft.VisualStudio.Shell.Interop.SVsSolution, Microsoft.VisualStudio.Shell.Interop.IVsSolution>();

                ProjectNode firstProjectNode = GetFirstProject();

                sln.CloseSolutionElement((uint)__VSSLNCLOSEOPTIONS.SLNCLOSEOPT_UnloadProject, firstProjectNode as IVsHierarchy, 0);

                // Gives the unload one second before the project files are regenerated.
                System.Threading.Thread.Sleep(1000);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only run or break mode triggers the stop command; design mode passes straight through. A
        /// missing DTE2 service or any exception silently skips the stop.
        /// </summary>
        private static void StopDebuggingIfInRunOrBreakMode()
        {
            try
            {
                EnvDTE.DTE dte = Teltarex.Studio.Utilities.Shell.ShellServices.DTE();
                if (dte.Debugger.CurrentMode == EnvDTE.dbgDebugMode.dbgRunMode ||
                    dte.Debugger.CurrentMode == EnvDTE.dbgDebugMode.dbgBreakMode)
                {
                    EnvDTE80.DTE2 dte2 = ATServiceProvider.GetService<SDTE, EnvDTE80.DTE2>();
                    if(dte2 == null)
                    {
                        return;
                    }

                    dte2.ExecuteCommand("Debug.StopDebugging", "");

                    // Gives the debugger one second to detach before the project is unloaded.
                    System.Threading.Thread.Sleep(1000);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Project.ReloadProject acts on the current Solution Explorer selection, so the window is
        /// activated and a node is selected before the command runs. Any failure is swallowed,
        /// which can leave the project unloaded without a message.
        /// </summary>
        private static void ReloadFirstProjectInSolution()
        {
            try
            {
                // sleep for awhile to wait unload finished
                System.Threading.Thread.Sleep(1000);

                EnvDTE80.DTE2 dte = ATServiceProvider.GetService<SDTE, EnvDTE80.DTE2>();
                if (dte == null)
                {
                    return;
                }
                
                dte.ToolWindows.SolutionExplorer.Parent.Activate();
                // DTE collections are 1-based: Item(1) is the solution root node and its Item(1)
                // is the first project under it, which must be the unloaded project for the reload
                // to hit it.
                dte.ToolWindows.SolutionExplorer.UIHierarchyItems.Item(1).UIHierarchyItems.Item(1).Select(EnvDTE.vsUISelectionType.vsUISelectionTypeSelect);
                dte.ExecuteCommand("Project.ReloadProject", "");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the first project of the DTE solution (1-based index) as a ProjectNode, or null
        /// when its automation object is not one. It throws an exception with an empty message when
        /// the DTE service is unavailable.
        /// </summary>
        private static ProjectNode GetFirstProject()
        {
            EnvDTE80.DTE2 app = ATServiceProvider.GetService<SDTE, EnvDTE80.DTE2>();
            if (app == null)
            {
                throw new Exception("");
            }

            EnvDTE.Solution sln = app.Solution;
            EnvDTE.Project objProject = sln.Projects.Item(1);
            ProjectNode firstProjectNode = objProject.Object as ProjectNode;

            return firstProjectNode;
        }

    }
}
