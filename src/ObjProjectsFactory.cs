using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// This class is responsible for creating the ObjProjectsNode instance
    /// </summary>
    [Guid(GuidList.GuidObjProjFactoryString)]
    class ObjProjectsFactory : ProjectFactoryEx
    {
        private ObjProjectsPackage package;

        /// <summary>
        /// Constructor for the ObjProjectsFactory
        /// </summary>
        /// <param name="package">Package that owns this</param>
        public ObjProjectsFactory(ObjProjectsPackage package)
            : base(package)
        {
            this.package = package;
        }

        /// <summary>
        /// Creates the NestedProject
        /// </summary>
        /// <returns>ProjectNode for the nested project</returns>
        protected override ProjectNode CreateProject()
        {

            ObjProjectsNode objProject = new ObjProjectsNode(this.package);
            // The node is sited with the package's OLE service provider before it is returned, so
            // it can reach the shell services.
            objProject.SetSite((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)((System.IServiceProvider)this.package).GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));
            return objProject;
        }
    }
}
