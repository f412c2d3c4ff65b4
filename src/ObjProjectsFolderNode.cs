using System;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.View;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// This class defines Folder node behavior inside object file project.
    /// Object File project can contain following folder(s) under it.
    /// a. File System Contents
    /// </summary>
    internal class ObjProjectsFolderNode : AvrFolderNode
    {
        private string _absoluteFolderPath;

        internal ObjProjectsFolderNode(ProjectNode root, string path, ProjectElement item)
            : base(root, path, item)
        {
            _absoluteFolderPath = path;
        }

        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            // Every command in this set is reported as supported and enabled on these folders.
            if (cmdGroup == ObjProjectsMenus.GuidObjProjectsCmdSet)
            {
                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                return VSConstants.S_OK;
            }

            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == ObjProjectsMenus.GuidObjProjectsCmdSet)
            {
                if (cmd == (uint)ObjProjectsMenus.InvokeFolderRemappingId)
                {
                    if (HandleOnFolderRemap())
                    {
                        return VSConstants.S_OK;
                    }
                }
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// Object File project "File System Contents" folder can not be deleted.
        /// </summary>
        /// <param name="deleteOperation"></param>
        /// <returns></returns>
        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            return false;
        }

        /// <summary>
        /// Handles the updating of 'Re-map FileSystem Contents' menu for ObjProj.
        /// </summary>
        /// <returns></returns>
        private bool HandleOnFolderRemap()
        {
            bool isFolderMappingLaunched = false;

            try
            {
                ObjProjectsNode parentNode = this.ProjectMgr as ObjProjectsNode;
                if (parentNode != null)
                {
                    ObjProjectRemapperView objProjFileRemapper = new ObjProjectRemapperView(parentNode.ObjProjectFileMap);
                    objProjFileRemapper.ShowModal();
                }

                isFolderMappingLaunched = true;
                NotifySolutionToRefreshIcons (this);
            }
            catch (Exception)
            {
                isFolderMappingLaunched = false;
            }

            return isFolderMappingLaunched;
        }

        /// <summary>
        /// Notify to Solution for required UI refresh.
        /// This is required to back propogate after folder remapping is done.
        /// </summary>
        /// <param name="folderNode"></param>
        private void NotifySolutionToRefreshIcons(HierarchyNode folderNode)
        {
            try
            {
                // Walks the subfolders recursively so that icons at every depth refresh after
                // remapping.
                for(HierarchyNode node = folderNode.FirstChild; node != null; node = node.NextSibling)
                {
                    if(node is ObjProjectsFolderNode)
                    {
                        NotifySolutionToRefreshIcons(node);
                    }

                    node.OnPropertyChanged(node, (int)__VSHPROPID.VSHPROPID_IconIndex, 0);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
