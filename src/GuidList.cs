/*
 * Holds the fixed GUIDs of the package, command set and project factory, as const strings and as
 * parsed Guid values.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    static class GuidList
    {
        public const string GuidObjProjPkgString = "5f937198-b7ed-4d9c-af7b-084765938652";
        public const string GuidObjProjCmdSetString = "61B5AA1B-2668-42EC-BC71-4E141CE121AA";

        public readonly static Guid GuidObjProjCmdSet = new Guid(GuidObjProjCmdSetString);

        // GUID of the project factory
        public const string GuidObjProjFactoryString = "606CD3BC-00DD-421A-8EC3-D232DBEB2464";
        /// <summary>
        /// Guid parsing ignores case, so this equals the lowercase braced string
        /// FileReadOnlyHandler compares project kinds against.
        /// </summary>
        public static readonly Guid GuidObjProjFactory = new Guid(GuidObjProjFactoryString);
    };
}
