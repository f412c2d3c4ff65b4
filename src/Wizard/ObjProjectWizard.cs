/*
 * Defines the object-file project wizard. It seeds an ObjProjectWizardState from the creation
 * parameters and offers two pages in order: project creation, then device selection. The device
 * page is refreshed when the creation page reports a change in the allowed device types.
 * Initialize replaces the seeded state with the caller's state. Finishing does nothing here, and
 * cancelling is always accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Teltarex.Studio.Extensibility.Toolchain;
using Teltarex.Studio.Services.Device;
using Teltarex.Studio.Utilities;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.Wizard
{
    public class ObjProjectWizard : IAvrWizard<AvrWizardState>
    {
		#region Fields

		readonly ObjProjectCreationWizardPage			  _objProjectCreationPage;
		readonly DeviceSelectionWizardPage				  _deviceSelectionPage;
		private readonly global::CreationParameters _creationParameters;

		#endregion

		public ObjProjectWizard(global::CreationParameters creationParameters)
		{
			_creationParameters = creationParameters;

			// Must follow the assignment above, because InitializeState reads _creationParameters.
			InitializeState();

			//Initialize the Wizard pages
			this._objProjectCreationPage = new ObjProjectCreationWizardPage();
			this._deviceSelectionPage = new DeviceSelectionWizardPage();

			//Hook the Allowed Device Types event
			this._objProjectCreationPage.AllowedDeviceTypesChanged += this.OnAllowedDeviceTypedChanged;
		}

		void OnAllowedDeviceTypedChanged(object sender, AvrWizardState state)
		{
			// The refresh happens only when at least one family is allowed.
			if(this._deviceSelectionPage != null && state.AllowedFamilies.Count() > 0)
			{
				this._deviceSelectionPage.RefreshPage();
			}
		}

        private void InitializeState()
        {
            // Starts with all families allowed, no device, the native platform, SameAsProject
            // folders and linked files. A null creation parameter becomes an empty string.
            State = new ObjProjectWizardState
                {
							AllowedFamilies			= DeviceFamily.AllFamilies,
                    Device					= string.Empty,
                    Platform				= Platforms.Native,
                    ProjectName				= _creationParameters.ProjectName ?? string.Empty,
                    ProjectFolderLocation	= _creationParameters.ProjectParentFolderLocation ?? string.Empty,
					ObjectFilePath			= _creationParameters.ObjectFilePath ?? string.Empty,
					FolderCreationPattern	= RootFolderCreationPattern.SameAsProject,
					IsLinkFile = true
                };
        }

        public string Title
        {
            get
            {
                return Resources.ObjProjectWizardTitle;
            }
        }

        public void OnWizardFinished()
        {
        }

        public bool TryCancelWizard()
        {
            return true;
        }

        private void PerformCustomChangesToProjectFile(Dictionary<string, string> replacementsDictionary)
		{
			ProjectFileCustomizer.PerformCustomChangesToProjectFile(ref replacementsDictionary, State.Device,true);
		}

		public AvrWizardState State { get; set; }

		IList<IAvrWizardPage<AvrWizardState>> IAvrWizard<AvrWizardState>.Pages
        {
            get
            {
                // A new list is built on each read, always in the same order: creation page, then
                // device selection.
                return new List<IAvrWizardPage<AvrWizardState>>
                {
							_objProjectCreationPage,
							_deviceSelectionPage
                };
            }
        }

        /// <summary>
		/// Accepts the custom wizard state upon user changes
		/// </summary>
		/// <param name="state"></param>
		public void Initialize(AvrWizardState state)
		{
			// Replaces the whole state; the pages are not told about the change here.
			State = state;
        }

    }
}
