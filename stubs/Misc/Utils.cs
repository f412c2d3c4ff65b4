// Stand-ins for the IDE's utility library (Teltarex.VsIde.AvrStudio.Utils), its editor events
// (InternalServices) and debug engine source map (Debugging.DebugEngine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class Branding
    {
        public const string DisplayName = "AVR IDE";
    }

    public static class Installation
    {
        public static string GetApplicationMyDocumentsDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Branding.DisplayName);
        }
    }

    public static class DirectoryHelper
    {
        /// <summary>The projects folder under the user's documents.</summary>
        public static string GetProjectsLocation()
        {
            return Path.Combine(Installation.GetApplicationMyDocumentsDirectory(), "Projects");
        }
    }

    public class FileContentHashCalculator
    {
        public static FileContentHashCalculator GetHasher()
        {
            return new FileContentHashCalculator();
        }

        /// <summary>The MD5 of the file's bytes.</summary>
        public byte[] GetFileContentHashBytes(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                return md5.ComputeHash(stream);
            }
        }
    }

    public static class XmlExtensions
    {
        /// <summary>Makes the text a valid XML element name.</summary>
        public static string Xmlify(this string text)
        {
            string name = new string(text.Select(c => char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.' ? c : '_').ToArray());
            return char.IsLetter(name.FirstOrDefault()) || name.StartsWith("_") ? name : "_" + name;
        }

        /// <summary>One element per entry, named by its key, holding its value's text.</summary>
        public static string ObjectToXmlString(this Dictionary<string, object> values)
        {
            var xml = new StringBuilder();
            foreach (KeyValuePair<string, object> value in values)
            {
                string name = value.Key.Xmlify();
                xml.Append("<" + name + ">" + SecurityElement.Escape(Convert.ToString(value.Value)) + "</" + name + ">");
            }
            return xml.ToString();
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.Utils.Windows
{
    public class Win32Window : IWin32Window
    {
        public Win32Window(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        public static Win32Window FromDteMainWindowHandle()
        {
            return new Win32Window(IntPtr.Zero);
        }
    }
}

namespace InternalServices
{
    public class EditorCreatedEventArgs : EventArgs
    {
        public Microsoft.VisualStudio.Text.Editor.IWpfTextView EditorView { get; set; }
    }

    public class EditorTextChangedEventArgs : EventArgs
    {
        public Microsoft.VisualStudio.Text.Editor.IWpfTextView EditorView { get; set; }
        public Microsoft.VisualStudio.Text.TextContentChangedEventArgs Contents { get; set; }
    }

    /// <summary>The host's editor events; no editor opens here, so nothing raises EditorCreated.</summary>
    public static class EventsManager
    {
        public static event EventHandler<EditorCreatedEventArgs> EditorCreated;
        public static event EventHandler<EditorTextChangedEventArgs> EditorTextChanged;

        public static void RaiseEditorTextChanged(EditorTextChangedEventArgs args)
        {
            EditorTextChanged?.Invoke(null, args);
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <summary>The debug engine's map from recorded source paths to the paths in the project.</summary>
    public static class ObjectFileDebugContext
    {
        public static readonly Dictionary<string, string> MappedSourceFilePaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void InitializeDebugContext()
        {
            MappedSourceFilePaths.Clear();
        }

        public static void AddMappedSourceFilePath(string recordedPath, string projectPath)
        {
            MappedSourceFilePaths[recordedPath] = projectPath;
        }

        public static void DisposeDebugContext()
        {
            MappedSourceFilePaths.Clear();
        }
    }
}
