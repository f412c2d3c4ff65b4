using System;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls;

namespace Teltarex.VsIde.AvrStudio.Project
{
    /// <summary>
    /// Class that shows the debugging settings for an ASF project in the Project properties.
    /// </summary>
    internal class DebugSettingsPage : AvrProjectSettingsPage
    {
        private DebugSettingsHostControl _debugSettingsHostCtrl;
        /// <summary>
        /// Last device name seen by this page; compared case-insensitively against the current
        /// "avrdevice" value to decide whether the page becomes dirty.
        /// </summary>
        private string _previousDeviceName = string.Empty;

        /// <summary>
        /// Initializes an instance of the class <see cref="DebugSettingsPage"/>.
        /// </summary>
        public DebugSettingsPage()
            : base()
        {
            Name = "Debugging";
        }

        #region Override Methods

        /// <summary>
        /// Initialize the dialog based on the project properties.
        /// </summary>
        protected override void BindProperties()
        {
            // Cleared before rebinding so that loading the stored properties does not itself mark
            // the page as changed.
            IsDirty = false;
            base.BindProperties();
            if (ProjectMgr != null)
            {
                // Records the device at bind time so a later device change on another page can be
                // detected.
                _previousDeviceName = ProjectMgr.GetProjectProperty("avrdevice");
            }
        }

        /// <summary>
        /// Save the settings.
        /// </summary>
        /// <remarks>
        /// I don't have to save the properties here because all properties are saved automatically. For
        /// handling undo.
        /// </remarks>
        protected override int ApplyChanges()
        {
            // Properties are written through SetProjectProperty as they change, so applying only
            // clears the dirty flag.
            IsDirty = false;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Provides the Properties editor control.
        /// </summary>
        protected override Control GetProjectPropertiesEditorControl()
        {
            return CreateControl();
        }

        #endregion

        private Control CreateControl()
        {
            _debugSettingsHostCtrl = new DebugSettingsHostControl(GetProjectProperty, SetProjectProperty);
            return _debugSettingsHostCtrl;
        }

        private string GetProjectProperty(string propertyId)
        {
            return ProjectMgr.GetProjectProperty(propertyId);
        }

        private void SetProjectProperty(string propertyId, Object propertyValue)
        {
            // Strings and null go through the string property path; any other value is stored as a
            // project object.
            if (propertyValue == null || propertyValue is string)
            {
                ProjectMgr.SetProjectProperty(propertyId, propertyValue as string);
                return;
            }

            ProjectMgr.SetProjectObject(propertyId, propertyValue);
        }

        protected override void ExternalPagePropertyChanged()
        {
            string deviceName = ProjectMgr.GetProjectProperty("avrdevice");
            // The control exists only after GetProjectPropertiesEditorControl has run; before that
            // a device change is ignored and the stored name is not updated.
            if (_debugSettingsHostCtrl != null)
            {
                _debugSettingsHostCtrl.UpdateDebugSettings(deviceName);
                // Only a real device change marks the page dirty; the debug settings are refreshed
                // either way.
                if (!string.Equals(_previousDeviceName, deviceName, StringComparison.InvariantCultureIgnoreCase))
                {
                    _previousDeviceName = deviceName;
                    IsDirty = true;
                }
            }
        }
    }
}
