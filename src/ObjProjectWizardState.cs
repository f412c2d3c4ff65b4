/*
 * Holds the object-file project wizard's inputs on top of the shared wizard state, as plain
 * settable properties with no checks or defaults.
 */
namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    using AvrProjectWizards.WizardExtensions;
    using Management;

    public class ObjProjectWizardState : AvrWizardState
    {
        public string ObjectFilePath { get; set; }

        public string ProjectName { get; set; }

        public string ProjectFolderLocation { get; set; }

        public RootFolderCreationPattern FolderCreationPattern { get; set; }

        public bool IsLinkFile { get; set; }
    }
}
