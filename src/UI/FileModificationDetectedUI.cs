using System.IO;
using System.Windows.Forms;
using Teltarex.Studio.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.UI
{
    /// <summary>
    /// Tells the user that the project's object file changed and offers to reload the project from
    /// it (Yes or No reloads, Cancel leaves it); a reload during debugging starts debugging again.
    /// </summary>
    public class FileModificationDetectedUI
    {
        public DialogResult ShowModal()
        {
            return ShowModal(null);
        }

        public DialogResult ShowModal(IWin32Window owner)
        {
            EnvDTE.DTE dte = ShellServices.DTE();
            bool isDebugging = dte.Mode == EnvDTE.vsIDEMode.vsIDEModeDebug;
            string projectName = dte.Solution.Count > 0 ? dte.Solution.Projects.Item(1).Name : string.Empty;
            string solutionName = Path.GetFileNameWithoutExtension(dte.Solution.FullName);

            string info = isDebugging ? Resources.FileModificationDetectedInfo : Resources.FileModificationDetectedInNonDebuggingState;
            string message = string.Format(info, projectName, solutionName, "Debug File") + "\n\n" + Resources.FileModificationDetectedInfoOptions;

            DialogResult result = MessageBox.Show(owner, message, "Object File Modified", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            // Yes fixes all object projects, No the current one: the solution holds this one.
            if (result == DialogResult.Yes || result == DialogResult.No)
            {
                ObjProjectReloader.ReloadObjProject(isDebugging);
            }
            return result;
        }
    }
}
