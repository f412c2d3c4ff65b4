using Teltarex.Studio.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.IncrementalSearch;
using EnvDTE;
using System;
using System.IO;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using System.Windows;
using InternalServices;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    /// <summary>
    /// Makes editors for files from an obj project read-only, unless some other loaded project also
    /// contains a file with the same name.
    /// </summary>
    public class FileReadOnlyHandler
    {
        /// <summary>
        /// The obj project factory GUID in lower case, the same value as
        /// GuidList.GuidObjProjFactoryString.
        /// </summary>
        private const string ObjProjectKind = "{606cd3bc-00dd-421a-8ec3-d232dbeb2464}";

        /// <summary>
        /// Gets or sets the VisualStudio services provider
        /// </summary>
        public IServiceProvider Site { get; set; }

        /// <summary>
        /// Each call adds another subscription, so pair every call with UnSubscribeEditorEvents to
        /// avoid duplicate handlers.
        /// </summary>
        public void SubscribeEditorEvents()
        {
            InternalServices.EventsManager.EditorCreated +=
                                    new EventHandler<InternalServices.EditorCreatedEventArgs>(EventsManager_EditorCreated);
            InternalServices.EventsManager.EditorTextChanged += new EventHandler<InternalServices.EditorTextChangedEventArgs>(EventsManager_TextChanged);
        }


        /// <summary>
        /// If a file from obj project is opened in any views other than Solution Explorer, we should open it as read only file.
        /// But if the file already belongs to the currently loaded projects(for ex: if the file is imported into another regular project), then it should be opened
        /// with normal privileges. Also note that, whenever a file is opened in VS, the solution that is referred by it is loaded already.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EventsManager_EditorCreated(object sender, InternalServices.EditorCreatedEventArgs e)
        {
            // An empty path skips the ownership check, so a view without a backing document always
            // ends up read-only.
            string filePath = GetFileNameFromView(e.EditorView);
            

            if (!string.IsNullOrEmpty(filePath))
            {
                string onlyFileName = Path.GetFileName(filePath);

                // If DTE is unavailable, no project can claim the file and the editor is locked.
                DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));

                if (dte != null)
                {
                    int projectCount = dte.Solution.Projects.Count;

                    // From the above logic, we understand that the solution is already loaded by the time control reaches here.
                    for (int projectIndex = 1; projectIndex <= projectCount; projectIndex++)
                    {
                        EnvDTE.Project solutionProject = dte.Solution.Projects.Item(projectIndex);

                        // Obj projects themselves are skipped.
                        if (solutionProject.Kind != ObjProjectKind && "{Teltarex.VsIde.AvrStudio.Project.ObjProjects.ObjProjectsNode}" != solutionProject.Object.GetType().ToString())
                        {
                            bool filePresent = false;
                            EnvDTE.ProjectItems projectItems = solutionProject.ProjectItems;

                            if (projectItems != null)
                            {
                                // The match is by file name only, so a same-named file in another
                                // folder of another project also keeps the editor writable.
                                CheckWhetherFilePresentInProject(projectItems, onlyFileName, ref filePresent);

                                if (filePresent)
                                {
                                    // Another project owns the file, so the editor is left with
                                    // normal privileges.
                                    return;
                                }
                            }
                        }
                    }

                }
            }

            ITextBuffer buffer = e.EditorView.TextDataModel.DataBuffer;

            using (IReadOnlyRegionEdit edit = buffer.CreateReadOnlyRegionEdit())
            {
                // The span covers the whole current snapshot, and EdgeInclusive with Deny blocks
                // inserts at both ends too, including into an empty buffer.
                Span region = new Span(0, buffer.CurrentSnapshot.Length);
                edit.CreateReadOnlyRegion(region, SpanTrackingMode.EdgeInclusive, EdgeInsertionMode.Deny);
                edit.Apply();

                // Edits are forwarded as EditorTextChanged. This subscription is never removed, so
                // it lives as long as the buffer.
                e.EditorView.TextBuffer.Changed += delegate(object sender1, Microsoft.VisualStudio.Text.TextContentChangedEventArgs args)
                {
                    InternalServices.EventsManager.RaiseEditorTextChanged(new InternalServices.EditorTextChangedEventArgs()
                    {
                        EditorView = e.EditorView,
                        Contents = args
                    });
                }; 

            }
            
        }

       /// <summary>
       /// Reads the document's reload state on each forwarded change; the value is not used further
       /// here.
       /// </summary>
       public void EventsManager_TextChanged(object sender, InternalServices.EditorTextChangedEventArgs e)
        {
             ITextDocument textDocument;

            if (e.EditorView.TextDataModel.DocumentBuffer.Properties.TryGetProperty(typeof(ITextDocument), out textDocument))
            {
                ITextSnapshot _textSnapshot = e.EditorView.TextSnapshot;
                bool isReloading = textDocument.IsReloading;
            }

        }

        /// <summary>
        /// The -= works because delegates to the same instance method compare equal.
        /// </summary>
        public void UnSubscribeEditorEvents()
        {
            InternalServices.EventsManager.EditorCreated -=
                                    new EventHandler<InternalServices.EditorCreatedEventArgs>(EventsManager_EditorCreated);
            InternalServices.EventsManager.EditorTextChanged -= new EventHandler<InternalServices.EditorTextChangedEventArgs>(EventsManager_TextChanged);
        }

        /// <summary>
        /// Returns an empty string when the buffer has no ITextDocument or that document has no
        /// text buffer.
        /// </summary>
        private string GetFileNameFromView(IWpfTextView view)
        {
            ITextDocument textDocument;

            if(!view.TextDataModel.DocumentBuffer.Properties.TryGetProperty(typeof(ITextDocument), out textDocument))
            {
                return string.Empty;
            }

            if(textDocument == null || textDocument.TextBuffer == null)
            {
                return string.Empty;
            }
            else
            {
                return textDocument.FilePath;
            }
        }

        /// <summary>
        /// Depth-first search over nested project items and the projects in solution folders, with
        /// an exact, case-sensitive name match. filePresent stops further iteration once it is set.
        /// </summary>
        private void CheckWhetherFilePresentInProject(EnvDTE.ProjectItems projectItems, string fileName, ref bool filePresent)
        {
            foreach (EnvDTE.ProjectItem item in projectItems)
            {
                if (item.Name.Equals(fileName))
                {
                    filePresent = true;
                }

                if (filePresent)
                {
                    return;
                }

                if (item.ProjectItems != null && item.ProjectItems.Count > 0)
                {
                    CheckWhetherFilePresentInProject(item.ProjectItems, fileName, ref filePresent);
                }

                // A project inside a solution folder is an item's sub-project; obj projects are
                // skipped as at the top level.
                if (item.SubProject != null && item.SubProject.Kind != ObjProjectKind && item.SubProject.ProjectItems != null)
                {
                    CheckWhetherFilePresentInProject(item.SubProject.ProjectItems, fileName, ref filePresent);
                }
            }
        }
    }

}
