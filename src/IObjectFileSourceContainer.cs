using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Source of the files an object file records; ObjProjectsCreator reads them through it.
    /// </summary>
    internal interface IObjectFileSourceContainer
    {
        List<ObjectFileInfo> GetObjectFileInfo(string objectFilePath, string debugToolName);
    }
}
