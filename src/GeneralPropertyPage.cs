/*
 * Shows a project's debug file on a property page and writes its name parts back to the project.
 * BindProperties joins OutputDirectory, OutputFileName and OutputFileExtension into DebugFile.
 * ApplyChanges splits DebugFile into a name and an extension again and stores only those two, so
 * OutputDirectory is never changed by this page.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// General Property Page - displays the debug file and target Frame Work
    /// </summary>
    [Guid("C1F1B980-6664-4B21-9341-A0D8B604562B")]
    [ComVisible(true)]
    public class GeneralPropertyPage : SettingsPage
    {
        /// <summary>
        /// Set by BindProperties and read back through DebugFile in ApplyChanges.
        /// </summary>
        private string debugFile;

        /// <summary>
        /// Constructor
        /// </summary>
        public GeneralPropertyPage()
        {
            base.Name = "General";
        }

        /// <summary>
        /// Returns / sets the debug file of the project
        /// </summary>
        [Category("Debug")]
        [DisplayName("Debug File")]
        [Description("The original object file based on which this project has been created.")]
        [ReadOnly(true)]
        public string DebugFile
        {
            get { return debugFile; }
            set { debugFile = value; }
        }

        /// <summary>
        /// Binding Properties.
        /// </summary>
        protected override void BindProperties()
        {
            // The extension property is appended straight to the name, so it must carry its own
            // dot: OutputDirectory C:\out, OutputFileName app and OutputFileExtension .elf give
            // C:\out\app.elf.
            debugFile = Path.Combine(this.ProjectMgr.GetProjectProperty("OutputDirectory", true), this.ProjectMgr.GetProjectProperty("OutputFileName", true) + this.ProjectMgr.GetProjectProperty("OutputFileExtension", true));
        }

        /// <summary>
        /// Only the exact AvrOneBang tool name maps to AVRONE; every other string, null included,
        /// falls back to the simulator.
        /// </summary>
        private DebugToolType StringToDebugTool(String str)
        {
            if (str == Teltarex.Studio.Services.Tool.ToolName.AvrOneBang)
            {
                return DebugToolType.AVRONE;
            }
            else
            {
                return DebugToolType.AVRSimulator;
            }
        }

        /// <summary>
        /// Reverse of StringToDebugTool; any value other than AVRONE yields the simulator name.
        /// </summary>
        private String DebugToolToString(DebugToolType tool)
        {
            switch (tool)
            {
                case DebugToolType.AVRONE:
                    return Teltarex.Studio.Services.Tool.ToolName.AvrOneBang;
                case DebugToolType.AVRSimulator:
                    return Teltarex.Studio.Services.Tool.ToolName.Simulator;
                default:
                    return Teltarex.Studio.Services.Tool.ToolName.Simulator;
            }
        }

        /// <summary>
        /// Save any changes that are made.
        /// </summary>
        /// <returns>Zero (0) - success.</returns>
        protected override int ApplyChanges()
        {
            // Path.GetExtension keeps the leading dot, so C:\out\app.elf stores app and .elf,
            // which BindProperties joins back the same way.
            this.ProjectMgr.SetProjectProperty("OutputFileName", Path.GetFileNameWithoutExtension(this.DebugFile));

            this.ProjectMgr.SetProjectProperty("OutputFileExtension", Path.GetExtension(this.DebugFile));

            // Cleared only after both properties are written.
            this.IsDirty = false;

            return VSConstants.S_OK;
        }
    }
}
