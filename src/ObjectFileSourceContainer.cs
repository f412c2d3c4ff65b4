/*
 * Implements IObjectFileSourceContainer by passing each request straight to
 * ObjProjectUtilities.GetObjectFileInfo, with no state of its own.
 */
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Defines a container for obj file sources
    /// </summary>
    public class ObjectFileSourceContainer : IObjectFileSourceContainer
    {
        #region IObjectFileSourceContainer Members

        public List<ObjectFileInfo> GetObjectFileInfo(string objectFilePath, string debugToolName)
        {
            // Both arguments go through unchanged; the returned list comes directly from the
            // utility.
            return ObjProjectUtilities.GetObjectFileInfo(objectFilePath, debugToolName);
        }

        #endregion IObjectFileSourceContainer Members
    }
}
