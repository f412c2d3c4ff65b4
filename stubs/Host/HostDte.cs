// Stand-in for the IDE host's automation objects (EnvDTE). Only the members the package calls
// do anything; the rest throw NotImplementedException.
using System;

namespace HostStandIns
{
    /// <summary>Stand-in for the IDE's automation object (DTE/DTE2): solution, events, main window, mode.</summary>
    public class HostDte : EnvDTE.DTE, EnvDTE80.DTE2
    {
        private readonly HostEvents events = new HostEvents();
        private readonly HostWindow mainWindow = new HostWindow();
        private readonly HostDebugger debugger = new HostDebugger();

        /// <summary>
        /// Returns the one shared HostSolution, so DTE.Solution and the host's own calls see the
        /// same project list.
        /// </summary>
        public global::EnvDTE.Solution Solution { get { return HostSolution.Instance; } }
        public global::EnvDTE.Events Events { get { return events; } }
        public global::EnvDTE.Window MainWindow { get { return mainWindow; } }
        public global::EnvDTE.Debugger Debugger { get { return debugger; } }

        /// <summary>The IDE's mode; a host or test sets it to simulate debugging.</summary>
        public global::EnvDTE.vsIDEMode Mode { get; set; } = global::EnvDTE.vsIDEMode.vsIDEModeDesign;

        /// <summary>
        /// The IDE runs the named command. Here the command and its arguments are only written to
        /// the console, and nothing is executed.
        /// </summary>
        public void ExecuteCommand(string CommandName, string CommandArgs)
        {
            Console.WriteLine("IDE command: " + CommandName + " " + CommandArgs);
        }

        /// <summary>
        /// The IDE returns its tool window collection and theme colors. Here both throw
        /// NotImplementedException, so any path that reads them fails.
        /// </summary>
        public global::EnvDTE80.ToolWindows ToolWindows { get { throw new NotImplementedException(); } }
        public uint GetThemeColor(global::EnvDTE80.vsThemeColors Element) { throw new NotImplementedException(); }

        // Members no job calls.
        public void Quit() { throw new NotImplementedException(); }
        public object GetObject(string Name) { throw new NotImplementedException(); }
        public global::EnvDTE.Window OpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
        public global::EnvDTE.wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) { throw new NotImplementedException(); }
        public string SatelliteDllPath(string Path, string Name) { throw new NotImplementedException(); }
        public string Name { get { throw new NotImplementedException(); } }
        public string FileName { get { throw new NotImplementedException(); } }
        public string Version { get { throw new NotImplementedException(); } }
        public object CommandBars { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Windows Windows { get { throw new NotImplementedException(); } }
        public global::EnvDTE.AddIns AddIns { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Window ActiveWindow { get { throw new NotImplementedException(); } }
        public global::EnvDTE.vsDisplay DisplayMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.Commands Commands { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Properties get_Properties(string Category, string Page) { throw new NotImplementedException(); }
        public global::EnvDTE.SelectedItems SelectedItems { get { throw new NotImplementedException(); } }
        public string CommandLineArguments { get { throw new NotImplementedException(); } }
        public bool get_IsOpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
        public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
        public int LocaleID { get { throw new NotImplementedException(); } }
        public global::EnvDTE.WindowConfigurations WindowConfigurations { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Documents Documents { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Document ActiveDocument { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }
        public global::EnvDTE.StatusBar StatusBar { get { throw new NotImplementedException(); } }
        public string FullName { get { throw new NotImplementedException(); } }
        public bool UserControl { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.ObjectExtenders ObjectExtenders { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Find Find { get { throw new NotImplementedException(); } }
        public global::EnvDTE.ItemOperations ItemOperations { get { throw new NotImplementedException(); } }
        public global::EnvDTE.UndoContext UndoContext { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Macros Macros { get { throw new NotImplementedException(); } }
        public object ActiveSolutionProjects { get { throw new NotImplementedException(); } }
        public global::EnvDTE.DTE MacrosIDE { get { throw new NotImplementedException(); } }
        public string RegistryRoot { get { throw new NotImplementedException(); } }
        public global::EnvDTE.DTE Application { get { throw new NotImplementedException(); } }
        public global::EnvDTE.ContextAttributes ContextAttributes { get { throw new NotImplementedException(); } }
        public global::EnvDTE.SourceControl SourceControl { get { throw new NotImplementedException(); } }
        public bool SuppressUI { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string Edition { get { throw new NotImplementedException(); } }
    }

    /// <summary>Stand-in for DTE.Events: the solution and build events the package listens to.</summary>
    public class HostEvents : EnvDTE.Events
    {
        private readonly HostSolutionEvents solutionEvents = new HostSolutionEvents();
        private readonly HostBuildEvents buildEvents = new HostBuildEvents();

        public global::EnvDTE.SolutionEvents SolutionEvents { get { return solutionEvents; } }
        public global::EnvDTE.BuildEvents BuildEvents { get { return buildEvents; } }

        // Members no job calls.
        public object GetObject(string Name) { throw new NotImplementedException(); }
        public global::EnvDTE.CommandBarEvents get_CommandBarEvents(object CommandBarControl) { throw new NotImplementedException(); }
        public global::EnvDTE.CommandEvents get_CommandEvents(string Guid, int ID) { throw new NotImplementedException(); }
        public global::EnvDTE.SelectionEvents SelectionEvents { get { throw new NotImplementedException(); } }
        public global::EnvDTE.WindowEvents get_WindowEvents(global::EnvDTE.Window WindowFilter) { throw new NotImplementedException(); }
        public global::EnvDTE.OutputWindowEvents get_OutputWindowEvents(string Pane) { throw new NotImplementedException(); }
        public global::EnvDTE.FindEvents FindEvents { get { throw new NotImplementedException(); } }
        public global::EnvDTE.TaskListEvents get_TaskListEvents(string Filter) { throw new NotImplementedException(); }
        public global::EnvDTE.DTEEvents DTEEvents { get { throw new NotImplementedException(); } }
        public global::EnvDTE.DocumentEvents get_DocumentEvents(global::EnvDTE.Document Document) { throw new NotImplementedException(); }
        public global::EnvDTE.ProjectItemsEvents SolutionItemsEvents { get { throw new NotImplementedException(); } }
        public global::EnvDTE.ProjectItemsEvents MiscFilesEvents { get { throw new NotImplementedException(); } }
        public global::EnvDTE.DebuggerEvents DebuggerEvents { get { throw new NotImplementedException(); } }
        public global::EnvDTE.TextEditorEvents get_TextEditorEvents(global::EnvDTE.TextDocument TextDocumentFilter) { throw new NotImplementedException(); }
    }

    /// <summary>Stand-in for the solution events; the host raises Opened after it opens a solution.</summary>
    public class HostSolutionEvents : EnvDTE.SolutionEvents
    {
        public event global::EnvDTE._dispSolutionEvents_OpenedEventHandler Opened;

        /// <summary>
        /// The real SolutionEvents has no such method, because the IDE raises Opened itself. Here
        /// nothing is raised until the host calls this.
        /// </summary>
        public void RaiseOpened()
        {
            // Handlers run synchronously on the caller's thread, and nothing happens when none are
            // attached.
            Opened?.Invoke();
        }

        // Members no job calls.
        public event global::EnvDTE._dispSolutionEvents_BeforeClosingEventHandler BeforeClosing;
        public event global::EnvDTE._dispSolutionEvents_AfterClosingEventHandler AfterClosing;
        public event global::EnvDTE._dispSolutionEvents_QueryCloseSolutionEventHandler QueryCloseSolution;
        public event global::EnvDTE._dispSolutionEvents_RenamedEventHandler Renamed;
        public event global::EnvDTE._dispSolutionEvents_ProjectAddedEventHandler ProjectAdded;
        public event global::EnvDTE._dispSolutionEvents_ProjectRemovedEventHandler ProjectRemoved;
        public event global::EnvDTE._dispSolutionEvents_ProjectRenamedEventHandler ProjectRenamed;
    }

    /// <summary>Stand-in for the build events; no build runs here.</summary>
    public class HostBuildEvents : EnvDTE.BuildEvents
    {
        /// <summary>
        /// In the IDE these fire around each build. In this stub nothing ever raises them, so their
        /// handlers never run.
        /// </summary>
        public event global::EnvDTE._dispBuildEvents_OnBuildBeginEventHandler OnBuildBegin;
        public event global::EnvDTE._dispBuildEvents_OnBuildDoneEventHandler OnBuildDone;

        // Members no job calls.
        public event global::EnvDTE._dispBuildEvents_OnBuildProjConfigBeginEventHandler OnBuildProjConfigBegin;
        public event global::EnvDTE._dispBuildEvents_OnBuildProjConfigDoneEventHandler OnBuildProjConfigDone;
    }

    /// <summary>Stand-in for the IDE main window: a hidden form, made when its handle is first read.</summary>
    public class HostWindow : EnvDTE.Window
    {
        private System.Windows.Forms.Form window;

        /// <summary>
        /// In the IDE this is the handle of the visible main window. Here it is the handle of a
        /// form that this stub creates on first read, keeps, and never shows.
        /// </summary>
        public IntPtr HWnd
        {
            get
            {
                window = window ?? new System.Windows.Forms.Form();
                return window.Handle;
            }
        }

        // Members no job calls.
        public void SetFocus() { throw new NotImplementedException(); }
        public void SetKind(global::EnvDTE.vsWindowType eKind) { throw new NotImplementedException(); }
        public void Detach() { throw new NotImplementedException(); }
        public void Attach(global::System.IntPtr lWindowHandle) { throw new NotImplementedException(); }
        public void Activate() { throw new NotImplementedException(); }
        public void Close(global::EnvDTE.vsSaveChanges SaveChanges) { throw new NotImplementedException(); }
        public void SetSelectionContainer(ref object[] Objects) { throw new NotImplementedException(); }
        public void SetTabPicture(object Picture) { throw new NotImplementedException(); }
        public global::EnvDTE.Windows Collection { get { throw new NotImplementedException(); } }
        public bool Visible { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int Left { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int Top { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int Width { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int Height { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.vsWindowState WindowState { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.vsWindowType Type { get { throw new NotImplementedException(); } }
        public global::EnvDTE.LinkedWindows LinkedWindows { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Window LinkedWindowFrame { get { throw new NotImplementedException(); } }
        public string Kind { get { throw new NotImplementedException(); } }
        public string ObjectKind { get { throw new NotImplementedException(); } }
        public object Object { get { throw new NotImplementedException(); } }
        public object get_DocumentData(string bstrWhichData) { throw new NotImplementedException(); }
        public global::EnvDTE.ProjectItem ProjectItem { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Project Project { get { throw new NotImplementedException(); } }
        public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Document Document { get { throw new NotImplementedException(); } }
        public object Selection { get { throw new NotImplementedException(); } }
        public bool Linkable { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string Caption { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool IsFloating { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool AutoHides { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.ContextAttributes ContextAttributes { get { throw new NotImplementedException(); } }
    }

    /// <summary>Stand-in for the debugger: only its mode, design unless a test sets it.</summary>
    public class HostDebugger : EnvDTE.Debugger
    {
        /// <summary>
        /// EnvDTE's Debugger.CurrentMode is read-only and reflects the real debugger. This stub
        /// adds a setter, and the value stays design mode unless code sets it.
        /// </summary>
        public global::EnvDTE.dbgDebugMode CurrentMode { get; set; } = global::EnvDTE.dbgDebugMode.dbgDesignMode;

        // Members no job calls.
        public global::EnvDTE.Expression GetExpression(string ExpressionText, bool UseAutoExpandRules, int Timeout) { throw new NotImplementedException(); }
        public void DetachAll() { throw new NotImplementedException(); }
        public void StepInto(bool WaitForBreakOrEnd) { throw new NotImplementedException(); }
        public void StepOver(bool WaitForBreakOrEnd) { throw new NotImplementedException(); }
        public void StepOut(bool WaitForBreakOrEnd) { throw new NotImplementedException(); }
        public void Go(bool WaitForBreakOrEnd) { throw new NotImplementedException(); }
        public void Break(bool WaitForBreakMode) { throw new NotImplementedException(); }
        public void Stop(bool WaitForDesignMode) { throw new NotImplementedException(); }
        public void SetNextStatement() { throw new NotImplementedException(); }
        public void RunToCursor(bool WaitForBreakOrEnd) { throw new NotImplementedException(); }
        public void ExecuteStatement(string Statement, int Timeout, bool TreatAsExpression) { throw new NotImplementedException(); }
        public void TerminateAll() { throw new NotImplementedException(); }
        public global::EnvDTE.Breakpoints Breakpoints { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Languages Languages { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Process CurrentProcess { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.Program CurrentProgram { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.Thread CurrentThread { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.StackFrame CurrentStackFrame { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool HexDisplayMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool HexInputMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public global::EnvDTE.dbgEventReason LastBreakReason { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Breakpoint BreakpointLastHit { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Breakpoints AllBreakpointsLastHit { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Processes DebuggedProcesses { get { throw new NotImplementedException(); } }
        public global::EnvDTE.Processes LocalProcesses { get { throw new NotImplementedException(); } }
        public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
        public global::EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }
    }
}
