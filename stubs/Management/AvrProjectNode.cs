// Stand-in for the IDE's AVR project framework (Teltarex.VsIde.AvrStudio.Project.Management):
// the AVR project node, its file and folder nodes, configurations and property page types that the
// package derives from or names. Only members the package overrides or calls are here.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.Studio.Extensibility.Toolchain;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// Keeps the AVR project types small: most virtual members do nothing or return a fixed value
    /// (an empty string, null or a new config). A file node counts as linked only when its Link
    /// metadata is non-empty. The settings page base unhooks its property-changed handler before
    /// each SetObjects call and rehooks it after, and builds its editor control on Activate. The
    /// debug settings control writes the avrtool property on every text change.
    /// </summary>
    public enum RootFolderCreationPattern
    {
        SameAsProject,
        ProjectWithSourceFileName,
        VirtualFolder
    }

    public static class AvrSolution
    {
        public const string SolutionExtension = "sln";
    }

    public class AvrProjectConfig
    {
    }

    public class AvrConfigProvider : ConfigProvider
    {
        public AvrConfigProvider(AvrProjectNode projectNode)
            : base(projectNode)
        {
        }

        public virtual AvrProjectConfig GetConfig(string configName)
        {
            return new AvrProjectConfig();
        }

        public virtual IEnumerable<AvrProjectConfig> GetProjectConfigurations()
        {
            return new[] { new AvrProjectConfig() };
        }
    }

    public abstract class AvrProjectNode : ProjectNode
    {
        public string EntryPointName { get; set; }

        protected virtual void RemoveOutputFileGenerationProperties(AvrProjectConfig config) { }
        protected virtual void CreateDependenciesNode() { }
        public virtual void AddLanguageProperty() { }
        public virtual string GetLegacyToolchainName() { return string.Empty; }
        public virtual IToolchain GetCurrentToolchain() { return null; }
        protected virtual void AddDeviceComponents(bool newProject = false) { }
        public virtual void SetDefaultFlavour() { }
        protected virtual void ChangeDeviceComponents(string existingDevice, string newDevice) { }
        protected virtual void UpgradeAllComponents() { }
        public virtual void RefreshNavigationView(EnvDTE.vsBuildAction buildAction) { }
    }

    public class AvrFileNode : FileNode
    {
        public AvrFileNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }

        /// <summary>A linked file has Link metadata naming its place in the project.</summary>
        public bool IsLink()
        {
            return !string.IsNullOrEmpty(ItemNode.GetMetadata("Link"));
        }

        protected virtual bool IsSupportedExtension(string toolchainName, string toolchainFlavour, string language)
        {
            return true;
        }

        public void RefreshIcon()
        {
            OnPropertyChanged(this, (int)__VSHPROPID.VSHPROPID_IconIndex, 0);
        }
    }

    public class AvrFolderNode : FolderNode
    {
        public AvrFolderNode(ProjectNode root, string relativePath, ProjectElement element)
            : base(root, relativePath, element)
        {
        }
    }

    /// <summary>Base of the project-specific edits to the template's replacement dictionary.</summary>
    public abstract class ProjectFileCustomizer
    {
        protected ProjectFileCustomizer(Dictionary<string, string> replacementDictionary)
        {
            ReplacementDictionary = replacementDictionary;
        }

        protected Dictionary<string, string> ReplacementDictionary { get; private set; }

        public abstract void AddProjectSpecificInfo();

        public abstract void ReplaceToolchainName();

        public static void PerformCustomChangesToProjectFile(ref Dictionary<string, string> replacementsDictionary, string device, bool isNewProject)
        {
            replacementsDictionary["$selecteddevice$"] = device;
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage
{
    public class AvrDeviceSettingsPage
    {
    }

    public class AvrAdvancedSettingsPage
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Project
{
    /// <summary>
    /// Base of the AVR project property pages: the page hosts a WinForms editor control and is told
    /// when another page changes a project property.
    /// </summary>
    public abstract class AvrProjectSettingsPage : Microsoft.VisualStudio.Project.SettingsPage
    {
        public Control EditorControl { get; private set; }

        public override void SetObjects(uint cObjects, object[] ppunk)
        {
            if (ProjectMgr != null)
            {
                ProjectMgr.ProjectPropertyChanged -= OnProjectPropertyChanged;
            }
            base.SetObjects(cObjects, ppunk);
            if (ProjectMgr != null)
            {
                ProjectMgr.ProjectPropertyChanged += OnProjectPropertyChanged;
            }
        }

        public override void Activate(IntPtr hWndParent, Microsoft.VisualStudio.OLE.Interop.RECT[] pRect, int bModal)
        {
            EditorControl = GetProjectPropertiesEditorControl();
            base.Activate(hWndParent, pRect, bModal);
        }

        protected override void BindProperties()
        {
        }

        protected abstract Control GetProjectPropertiesEditorControl();

        protected virtual void ExternalPagePropertyChanged()
        {
        }

        private void OnProjectPropertyChanged(object sender, string propertyName)
        {
            ExternalPagePropertyChanged();
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    /// <summary>
    /// Stand-in for the debug settings editor: shows the device and the debug tool, reading and
    /// writing project properties through the delegates it is given.
    /// </summary>
    public class DebugSettingsHostControl : UserControl
    {
        private readonly Label deviceLabel = new Label { Dock = DockStyle.Top };
        private readonly TextBox toolTextBox = new TextBox { Dock = DockStyle.Top };

        public DebugSettingsHostControl(Func<string, string> getProjectProperty, Action<string, object> setProjectProperty)
        {
            toolTextBox.Text = getProjectProperty("avrtool");
            toolTextBox.TextChanged += (sender, e) => setProjectProperty("avrtool", toolTextBox.Text);
            Controls.Add(toolTextBox);
            Controls.Add(deviceLabel);
            UpdateDebugSettings(getProjectProperty("avrdevice"));
        }

        public string DeviceName { get; private set; }

        public void UpdateDebugSettings(string deviceName)
        {
            DeviceName = deviceName;
            deviceLabel.Text = "Device: " + deviceName;
        }
    }
}
