/*
 * Drives the ObjProjects package from a console. It initializes the package by reflection, then
 * takes one of two paths. A .objproj is opened through the host solution's factory lookup, and its
 * properties and file tree are printed. Any other file is turned into a new object project, with
 * the wizard and remapper dialogs suppressed. Opening ends by raising the solution Opened event,
 * and Main closes the host solution only after the user presses Enter.
 */
using System;
using System.IO;
using System.Reflection;
using HostStandIns;
using Microsoft.VisualStudio.Project;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;

/// <summary>
/// Does the IDE's part and no more: loads the package, then opens a .objproj through its factory,
/// or makes the IDE's "open object file for debugging" call for an object file.
/// </summary>
public static class Program
{
    /// <summary>
    /// Exit codes: 2 when no argument is given, 1 when opening or creating throws (the message is
    /// printed), and 0 after the user presses Enter.
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: ObjProjectsHost <project.objproj | objectfile [device] [projects folder]>");
            return 2;
        }

        // The IDE sites the package and so initializes it; siting needs WPF, so Initialize is called directly.
        var package = new ObjProjectsPackage();
        // This call lies outside the try below. If Initialize throws, Invoke wraps the exception
        // in a TargetInvocationException, and the program ends unhandled rather than printing
        // "error:".
        typeof(ObjProjectsPackage).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(package, null);

        string file = Path.GetFullPath(args[0]);
        try
        {
            // The comparison is ordinal and case-sensitive, so a file named "App.OBJPROJ" takes
            // the Create path.
            if (Path.GetExtension(file) == ".objproj")
            {
                Open(file);
            }
            else
            {
                // Device and projects folder are optional and positional. For example,
                // "C:\work\app.elf" with no further arguments gives device ATmega128 and folder
                // "C:\work\projects".
                Create(file, args.Length > 1 ? args[1] : "ATmega128", args.Length > 2 ? args[2] : Path.Combine(Path.GetDirectoryName(file), "projects"));
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
            return 1;
        }

        Console.WriteLine("Press Enter to close.");
        Console.ReadLine();
        HostSolution.Instance.Close(false);
        return 0;
    }

    private static void Open(string projectFile)
    {
        // An empty project type makes HostSolution.CreateProject ask each registered factory
        // whether it can open the file.
        Guid type = Guid.Empty, iid = Guid.Empty;
        IntPtr project;
        // CreateSolution first closes any projects already open, then names the solution after the
        // project file, in the same folder.
        HostSolution.Instance.CreateSolution(Path.GetDirectoryName(projectFile), Path.GetFileNameWithoutExtension(projectFile), 0);
        if (HostSolution.Instance.CreateProject(ref type, projectFile, null, null, 0, ref iid, out project) != 0)
        {
            throw new Exception("No project factory opens " + projectFile);
        }

        // The project just created is appended last, and Item counts from 1, so Count selects it.
        // If another factory made the node, the cast throws, and Main reports the error.
        var node = (ObjProjectsNode)HostSolution.Instance.Item(HostSolution.Instance.Count).Object;
        foreach (string property in new[] { "avrdevice", "OutputDirectory", "OutputFileName", "OutputFileExtension", "MD5HashValue", "RootFolderCreationPattern", "IsObjLinkFile" })
        {
            Console.WriteLine("{0} = {1}", property, node.GetProjectProperty(property));
        }
        Print(node, string.Empty);

        // The IDE raises Opened once the solution is open; a changed object file shows the reload dialog.
        ((HostSolutionEvents)Teltarex.Studio.Services.ATServiceProvider.GetService<Microsoft.VisualStudio.Shell.Interop.SDTE, EnvDTE.DTE>().Events.SolutionEvents).RaiseOpened();
    }

    private static void Print(HierarchyNode parent, string indent)
    {
        for (HierarchyNode node = parent.FirstChild; node != null; node = node.NextSibling)
        {
            ObjProjFileMapperInfo mapping;
            // Only nodes that record an object-file path found in the project's map get the
            // detailed line. All other nodes print with a trailing slash.
            string recorded = node.ItemNode.GetMetadata(ObjProjectUtilities.ProjectMetadataFilePathFromObjectFileElementName);
            if (recorded != null && ((ObjProjectsNode)node.ProjectMgr).ObjProjectFileMap.TryGetValue(recorded, out mapping))
            {
                Console.WriteLine("{0}{1}  (recorded: {2}, alias: {3})", indent, Path.GetFileName(node.Url), recorded, mapping.AliasSourceFilePath);
            }
            else
            {
                Console.WriteLine("{0}{1}/", indent, Path.GetFileName(node.Url));
            }
            // Each level of depth adds two spaces of indent.
            Print(node, indent + "  ");
        }
    }

    private static void Create(string objectFile, string device, string projectsFolder)
    {
        var parameters = new CreationParameters
        {
            ObjectFilePath = objectFile,
            ProjectName = Path.GetFileNameWithoutExtension(objectFile),
            ProjectParentFolderLocation = projectsFolder,
            AVRDeviceName = device,
            SuppressWizard = true,
            SuppressRemapperDialog = true,
            FolderCreationPattern = RootFolderCreationPattern.SameAsProject
        };
        var creator = new ObjProjectsCreator(parameters);
        creator.CreateObjProject();
        Console.WriteLine("created " + creator.ProjectInfo.ProjectFilePath);
    }
}
