/*
 * Defines the object file project command set Guid and command ids, which the folder node matches
 * to run its remapping command.
 */
using System;
using System.ComponentModel.Design;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    internal class ObjProjectsMenus
    {
        #region ObjProject Node Commands

        /// <summary>
        /// Must stay above the CommandID fields, since static fields initialize in textual order
        /// and a later declaration would leave them with an empty Guid.
        /// </summary>
        internal static readonly Guid GuidObjProjectsCmdSet = GuidList.GuidObjProjCmdSet;
        internal static readonly CommandID CommandInvokeFolderRemapping = new CommandID(ObjProjectsMenus.GuidObjProjectsCmdSet, InvokeFolderRemappingId);
        internal static readonly CommandID CommandInvokeLaunchFileMapping = new CommandID(ObjProjectsMenus.GuidObjProjectsCmdSet, InvokeLaunchFileMapping);

        internal const int InvokeFolderRemappingId = 0x0111;
        internal const int InvokeLaunchFileMapping = 0x0112;

        #endregion ObjProject Node Commands
    }
}
