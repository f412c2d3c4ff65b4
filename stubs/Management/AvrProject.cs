// Stand-in for the IDE's project template model (Management.AvrProject, AvrFilePathTree): template
// text -> $parameter$ expansion -> Compile/Folder items from a source tree -> saved project XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using Teltarex.VsIde.AvrStudio.Project.AvrDevsManager;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// Parses the template text as XML and gives its first ProjectGuid element, searched anywhere
    /// in the document, a new braced upper-case GUID. Parameter expansion then reparses the whole
    /// serialized text, so a key is replaced wherever it appears, not only in element values.
    /// SetSourceTree appends one ItemGroup of Folder items and one of Compile items, in depth-first
    /// order from the tree. AvrFilePathTree compares folders case-insensitively; with no files
    /// given, a file's root is its own folder.
    /// </summary>
    public class AvrProject
    {
        private XDocument document;

        /// <summary>Reads the template text; each created project gets a new ProjectGuid.</summary>
        public AvrProject(string projectContent)
        {
            document = XDocument.Parse(projectContent);
            XElement guid = ProjectGuid;
            if (guid != null)
            {
                guid.Value = Guid.NewGuid().ToString("B").ToUpperInvariant();
            }
        }

        public string ID
        {
            get { return ProjectGuid?.Value ?? string.Empty; }
        }

        private XElement ProjectGuid
        {
            get { return document.Root.Descendants().FirstOrDefault(e => e.Name.LocalName == "ProjectGuid"); }
        }

        /// <summary>Replaces each $name$ parameter of the template with its value.</summary>
        public void ExpandTemplateParameters(Dictionary<string, string> parameters)
        {
            string text = document.ToString();
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                text = text.Replace(parameter.Key, SecurityElement.Escape(parameter.Value ?? string.Empty));
            }
            document = XDocument.Parse(text);
        }

        /// <summary>
        /// Writes one Compile item per file of the tree (a link names its target, with the project
        /// path as Link metadata) and one Folder item per folder.
        /// </summary>
        public void SetSourceTree(SourceTree sourceTree)
        {
            XNamespace ns = document.Root.Name.Namespace;
            var files = new XElement(ns + "ItemGroup");
            var folders = new XElement(ns + "ItemGroup");
            foreach (SourceNode node in sourceTree.AllNodes())
            {
                var fileNode = node as FileNode;
                if (fileNode == null)
                {
                    folders.Add(new XElement(ns + "Folder", new XAttribute("Include", node.RelativePath)));
                    continue;
                }
                var item = new XElement(ns + "Compile", new XAttribute("Include", fileNode.IsLink ? fileNode.LinkPath : fileNode.RelativePath));
                foreach (KeyValuePair<string, string> metadata in fileNode.FileMetadata)
                {
                    item.Add(new XElement(ns + metadata.Key, metadata.Value ?? string.Empty));
                }
                if (fileNode.IsLink)
                {
                    item.Add(new XElement(ns + "Link", fileNode.RelativePath));
                }
                files.Add(item);
            }
            document.Root.Add(folders, files);
        }

        public void Save(TextWriter writer)
        {
            document.Save(writer);
        }
    }

    /// <summary>Finds the folder each file's project path starts from.</summary>
    public class AvrFilePathTree
    {
        private readonly string commonFolder;
        private readonly RootFolderCreationPattern pattern;

        public AvrFilePathTree(IEnumerable<string> files, RootFolderCreationPattern pattern)
        {
            this.pattern = pattern;
            foreach (string file in files)
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(file));
                commonFolder = commonFolder == null ? folder : CommonFolder(commonFolder, folder);
            }
        }

        /// <summary>
        /// Without a trailing separator: the deepest folder common to all files, or with
        /// ProjectWithSourceFileName the path root, so each file keeps its whole folder chain.
        /// </summary>
        public string GetRootFolder(string file)
        {
            string fullPath = Path.GetFullPath(file);
            string root = pattern == RootFolderCreationPattern.ProjectWithSourceFileName
                ? Path.GetPathRoot(fullPath)
                : commonFolder ?? Path.GetDirectoryName(fullPath);
            return root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        private static string CommonFolder(string first, string second)
        {
            while (!string.Equals(first, second, StringComparison.OrdinalIgnoreCase)
                && !second.StartsWith(first.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                first = Path.GetDirectoryName(first) ?? string.Empty;
                if (first.Length == 0)
                {
                    break;
                }
            }
            return first;
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.AvrDevsManager
{
    /// <summary>A file or folder of a project's source tree, by its path in the project.</summary>
    public abstract class SourceNode
    {
        protected SourceNode(string relativePath)
        {
            RelativePath = relativePath;
        }

        public string RelativePath { get; private set; }
    }

    public class FileNode : SourceNode
    {
        public FileNode(string relativePath)
            : base(relativePath)
        {
            FileMetadata = new Dictionary<string, string>();
        }

        public Dictionary<string, string> FileMetadata { get; private set; }
        public bool IsLink { get; set; }
        public string LinkPath { get; set; }
    }

    public class FolderNode : SourceNode
    {
        public FolderNode(string relativePath, List<SourceNode> children)
            : base(relativePath)
        {
            Children = children;
        }

        public List<SourceNode> Children { get; private set; }
    }

    public class SourceTree
    {
        public SourceTree(List<SourceNode> nodes)
        {
            Nodes = nodes;
        }

        public List<SourceNode> Nodes { get; private set; }

        public IEnumerable<SourceNode> AllNodes()
        {
            var pending = new Stack<SourceNode>(Enumerable.Reverse(Nodes));
            while (pending.Count > 0)
            {
                SourceNode node = pending.Pop();
                yield return node;
                var folder = node as FolderNode;
                if (folder != null)
                {
                    foreach (SourceNode child in Enumerable.Reverse(folder.Children))
                    {
                        pending.Push(child);
                    }
                }
            }
        }
    }
}
