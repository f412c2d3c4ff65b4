namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Debug tools the General property page maps tool names to.
    /// </summary>
    public enum DebugToolType
    {
        AVRONE,
        AVRSimulator
    }
}
