namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Item id constants of a hierarchy: VSITEMID_NIL, VSITEMID_ROOT and VSITEMID_SELECTION.
    /// </summary>
    internal class HierarchyConstants
    {
        /// <summary>
        /// Reserved item ids counted down from the top of the uint range; the root is the id passed
        /// to GetMkDocument for the project file.
        /// </summary>
        public const uint VSITEMID_NIL = 0xffffffff;
        public const uint VSITEMID_ROOT = 0xfffffffe;
        public const uint VSITEMID_SELECTION = 0xfffffffd;
    }
}
