/*
 * Supplies object-file projects with no build configurations: every configuration name resolves to
 * null and the configuration list is empty.
 */
using Microsoft.VisualStudio.Shell.Interop;

using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    public class ObjProjectsConfigProvider : Management.AvrConfigProvider
    {
        public ObjProjectsConfigProvider(Management.AvrProjectNode projectNode)
            : base(projectNode)
        {
        }

        /// <summary>
        /// Callers must handle null, because every name yields no configuration.
        /// </summary>
        public override Management.AvrProjectConfig GetConfig(string configName)
        {
            return null;
        }

        public override IEnumerable<Management.AvrProjectConfig> GetProjectConfigurations()
        {
            return Enumerable.Empty<Management.AvrProjectConfig>();
        }

    }
}
