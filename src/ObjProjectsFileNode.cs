using System;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.Studio.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.View;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// This represents file inside an object file project node.
    /// </summary>
    internal class ObjProjectsFileNode : AvrFileNode
    {
        #region Fields
        private string _orginalFilePath;

        private string _aliasFilePath;
        #endregion


        #region Constructor

        /// <summary>
        /// Called when project is initialized or when files are added to project at runtime (manually or through "Show all files")
        /// </summary>
        internal ObjProjectsFileNode(ProjectNode root, ProjectElement e)
            : base(root, e)
        {
            // Every file in this project is marked as a compile item.
            e.SetMetadata("SubType", "compile");

            try
            {
                // Missing metadata is ignored, which leaves the original and alias paths null.
                _orginalFilePath = e.GetMetadata("FilePathFromObjectFile");
                _aliasFilePath = e.GetMetadata("AliasFilePath");
            }
            catch (Exception)
            {
            }
        }

        #endregion Constructor

        #region HierarchyNode Overrides

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            // A node that has been closed has no project manager, so commands are rejected.
            if (this.ProjectMgr == null)
            {
                // Reference node is signing itself out. We can get QueryInterface called on us some time afterwards
                // (e.g. as part of undo), but no legitimate commands can work at this point
                throw new InvalidOperationException();
            }

            if (cmdGroup == VsMenus.guidVsUIHierarchyWindowCmds)
            {
                if (cmd == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_DoubleClick)
                {
                    if (HandleOnDoubleClickFileNode())
                    {
                        return VSConstants.S_OK;
                    }
                }
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// Overridden to prevent the "Source file not found" message for empty templates.
        /// </summary>
        /// <param name="showMessage"></param>
        /// <returns></returns>
        protected override bool IsFileOnDisk(bool showMessage)
        {
            //Take the default behaviour if not in debug mode
            if (showMessage)
            {
                // Under debugging, the file-not-found message is suppressed.
                showMessage = ShellServices.DTE().Mode != EnvDTE.vsIDEMode.vsIDEModeDebug;
            }
            return base.IsFileOnDisk(showMessage);
        }

        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            // File System Contents of Object File Projects cannot be deleted.
            // Deleting contents may lead to build failures.
            return false;
        }

        /// <summary>
        /// Returns false for every toolchain and language, so no file here counts as a supported
        /// extension.
        /// </summary>
        protected override bool IsSupportedExtension(string toolchainName, string toolchainFlavour, string language)
        {
            return false;
        }

        #endregion HierarchyNode Overrides

        #region ObjProjectFileNodeProperties

        public string FilePathFromObjectFile
        {
            get
            {
                return _orginalFilePath;
            }
        }

        public string AliasFilePath
        {
            get
            {
                return _aliasFilePath;
            }
        }

        #endregion ObjProjectFileNodeProperties

        #region Event Handlers

        /// <summary>
        /// Handler for opening file in mapped mode.
        /// </summary>
        /// <returns></returns>
        private bool HandleOnDoubleClickFileNode()
        {
            bool isFileMappingLaunched = false;

            try
            {
                // Only a file missing on disk opens the remapper; an existing file falls through
                // to the default open.
                if (!new FileInfo(this.Url).Exists)
                {
                    ObjProjectsNode parentNode = this.ProjectMgr as ObjProjectsNode;
                    if (parentNode != null)
                    {
                        ObjProjectRemapperView objProjFileRemapper = new ObjProjectRemapperView(parentNode.ObjProjectFileMap);
                        objProjFileRemapper.ShowModal();
                    }

                    isFileMappingLaunched = true;
                }

                (this.ProjectMgr as ObjProjectsNode).fileReadOnlyHandler.Site = ProjectMgr.Site;
                this.RefreshIcon();
            }
            catch (Exception)
            {
                isFileMappingLaunched = false;
            }

            return isFileMappingLaunched;
        }

        #endregion Event Handlers
    }
}
