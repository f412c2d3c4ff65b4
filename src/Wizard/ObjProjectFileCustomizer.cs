/*
 * Provides a project-file customizer for object-file projects that passes the replacement
 * dictionary to its base and leaves both overridable steps empty.
 */
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.Wizard
{
    public class ObjProjectFileCustomizer : ProjectFileCustomizer
    {
        public ObjProjectFileCustomizer(Dictionary<string, string> replacementDictionary) : base(replacementDictionary)
        {
        }

        public override void AddProjectSpecificInfo()
        {
        }

        public override void ReplaceToolchainName()
        {
        }
    }
}
