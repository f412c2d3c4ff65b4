/*
 * Wizard page for creating a project from a debug object file. It collects the object file path,
 * project name, save folder and two options in an ObjProjectCreationInputData bound as the
 * DataContext, and copies each change into the wizard state. Assigning State works in the other
 * direction: it loads the state's values into the input data, and the change handler then writes
 * them back to the same state. TryValidateInputData reports the first failed check as a message.
 * SetAllowedDeviceTypes decides from the file extension whether a device must be chosen. The
 * browse handlers fill the paths from dialogs.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using Teltarex.Studio.Framework;
using Teltarex.Studio.Project;
using Teltarex.Studio.Services;
using Teltarex.Studio.UI.Wizard;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Utils;

using Branding = Teltarex.VsIde.AvrStudio.Utils.Branding;
using ATServiceProvider = Teltarex.Studio.Services.ATServiceProvider;
using DeviceFamily = Teltarex.Studio.Services.Device.DeviceFamily;
using IDialogService = Teltarex.Studio.Services.IDialogService;
using Installation = Teltarex.VsIde.AvrStudio.Utils.Installation;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.Wizard
{
	/// <summary>
	/// Interaction logic for ObjProjectCreationControl.xaml
	/// </summary>
	public partial class ObjProjectCreationControl : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// The filter uses the dialog format of a description followed by a bar and
		/// semicolon-separated patterns.
		/// </summary>
		private const string ObjFileFilterFormats =
		   "Debug Object files (*.cof; *.d90; *.elf; *.obj; *.dbg)|*.cof; *.d90; *.elf; *.obj; *.dbg";

		#region Private Variables

		/// <summary>
		/// Holds the folder of the last object file picked; GetInitialDirectory may overwrite it
		/// with the documents folder or with the text box's parent folder.
		/// </summary>
		private string initialDirectoryForObjectFilePath;

		#endregion

		#region Public Methods

		/// <summary>
		/// The handler is attached before the data is bound, so every later edit reaches the state.
		/// The field initializer of _wizardState means there is an ObjProjectWizardState to write
		/// to even before the wizard assigns one.
		/// </summary>
		public ObjProjectCreationControl()
		{
			InputData = new ObjProjectCreationInputData();
			InputData.PropertyChanged += OnInputDataPropertyChanged;
			this.DataContext = InputData;
			this.InitializeComponent();
			// This must run after InitializeComponent because it writes to named controls created
			// there.
			this.PopulateUITextContent();
		}

		private void PopulateUITextContent()
		{
			this.ProjectNameAndSaveLocationInstructionsTextBlock.Text = String.Format("{0}{1}",
				 ATServiceProvider.StudioInfoService.DisplayName,
				 ObjProjects.Resources.InstructionsForProjectSave);

			this.IsFolderRootOptimizedCheckBox.Content = ObjProjects.Resources.IsFolderRootOptimizedCheckBoxText;
		}

		/// <summary>
		/// This function updates the wizard state whenever a property in the data model is updated 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnInputDataPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// If the state is null or of another type, edits stay in the input data only.
			ObjProjectWizardState objProjectWizardState = State as ObjProjectWizardState;
			if (objProjectWizardState == null)
			{
				return;
			}

			switch (e.PropertyName)
			{
				case ObjProjectCreationInputData.PropertyNameObjectFilePath:
					objProjectWizardState.ObjectFilePath = InputData.ObjectFilePath;
					break;

				case ObjProjectCreationInputData.PropertyNameProjectName:
					objProjectWizardState.ProjectName = InputData.ProjectName;
					break;

				case ObjProjectCreationInputData.PropertyNameProjectSaveFolderPath:
					objProjectWizardState.ProjectFolderLocation =
						 InputData.ProjectSaveFolderPath;
					break;

				case ObjProjectCreationInputData.PropertyNameIsFolderSearchOptimized:
					// A checked box gives SameAsProject; an unchecked box gives
					// ProjectWithSourceFileName.
					objProjectWizardState.FolderCreationPattern = InputData.IsFolderSearchOptimized
						 ? RootFolderCreationPattern.SameAsProject
						 : RootFolderCreationPattern.ProjectWithSourceFileName;
					break;


				case ObjProjectCreationInputData.PropertyNameIsFileAsLink:
					if (InputData.IsFileAsLink)
						objProjectWizardState.IsLinkFile = true;
					else
						objProjectWizardState.IsLinkFile = false;
					break;

				default:
					// Do Nothing
					break;
			}
		}
		#endregion

		/// <summary>
		/// This is set by the wizard form and wizard pages as required
		/// </summary>
		public ObjProjectCreationInputData InputData { get; private set; }

		public AvrWizardState State {
			get {
				return _wizardState;
			}

			// Each InputData assignment raises a change only when the value differs, and that
			// change writes back into the state just assigned. For example, if the input holds "x"
			// and the state's ProjectName is null, the input becomes "" and the state's
			// ProjectName is set to "". If the input already holds "", no event fires and the
			// state keeps null. IsFolderSearchOptimized is forced to true whatever the state's
			// FolderCreationPattern is, and IsFileAsLink is not loaded from the state.
			set {
				_wizardState = value;
				ObjProjectWizardState objProjectWizardState = _wizardState as ObjProjectWizardState;
				if(objProjectWizardState != null) {
					InputData.ProjectName				= objProjectWizardState.ProjectName ?? string.Empty;
					InputData.ProjectSaveFolderPath		= objProjectWizardState.ProjectFolderLocation ?? string.Empty;
					InputData.ObjectFilePath			= objProjectWizardState.ObjectFilePath ?? string.Empty;
					InputData.IsFolderSearchOptimized	= true;
				}
			}
		}
		/// <summary>
		/// Default state, used until the wizard assigns its own.
		/// </summary>
		private AvrWizardState _wizardState = new ObjProjectWizardState();

		/// <summary>
		/// The checks throw, and the first exception's message becomes the reason. For example,
		/// with both the object path and the name empty, only the missing-object-file message is
		/// returned. Exceptions from the validators are caught the same way, so this method reports
		/// failure through its result instead of throwing.
		/// </summary>
		public bool TryValidateInputData(out string validationFailReason)
		{
			validationFailReason = string.Empty;
			bool validated = true;
			try
			{
				AssertValueSpecified(InputData.ObjectFilePath, ObjProjects.Resources.MustSpecifyObjectFilePath);
				AssertValueSpecified(InputData.ProjectName, ObjProjects.Resources.MustSpecifyProjectName);
				AssertValueSpecified(InputData.ProjectSaveFolderPath,
					 ObjProjects.Resources.MustSpecifyProjectSaveDirectory);

				ValidateObjectFileExistence(InputData.ObjectFilePath);
				ValidateProjectName(InputData.ProjectName);
				ValidateProjectLocation(InputData.ProjectSaveFolderPath);
			}
			catch (Exception e)
			{
				validationFailReason = e.Message;
				validated = false;
			}

			return validated;
		}

		/// <summary>
		/// Seting properties for device selection page in the wizard form
		/// </summary>
		/// <returns></returns>
		public bool SetAllowedDeviceTypes()
		{
			bool selectDevice = false;
			// The extension match is case-sensitive against these exact spellings. ".Elf" and
			// ".Cof" match neither array, and ".obj" is not listed either, so for these the method
			// returns false and leaves the state unchanged.
			string[] elfFiles = { ".elf", ".ELF" };
			string[] debugFiles = { ".cof", ".d90", ".dbg", ".DBG", ".COF", ".D90" };

			if (!string.IsNullOrEmpty(InputData.ObjectFilePath))
			{
				FileInfo info = new FileInfo(InputData.ObjectFilePath);
				string fileType = info.Extension;
				if (debugFiles.Contains(fileType))
				{
					// Restricts the device page to 8-bit AVR families; the wizard's
					// AllowedDeviceTypesChanged handler refreshes that page when the list is not
					// empty.
					State.AllowedFamilies = DeviceFamily.Families8BitAVR;
					selectDevice = true;
				}
				else if (elfFiles.Contains(fileType))
				{
					// An ELF file leaves AllowedFamilies at whatever it already was.
					selectDevice = false;
				}
			}
			return selectDevice;
		}

		#region Input Validation

		private static void ValidateProjectName(string projectName)
		{
			if (!ProjectCreationValidator.ValidateProjectName(projectName))
			{
				throw new Exception(ObjProjects.Resources.InvalidProjectName);
			}
		}

		private static void ValidateProjectLocation(string projectSavePath)
		{
			if (!ProjectCreationValidator.ValidateProjectLocation(projectSavePath))
			{
				throw new Exception(ObjProjects.Resources.LocationPathInvalid);
			}
		}

		private static void AssertValueSpecified(string inputField, string errorReason)
		{
			// Whitespace-only input is rejected as well: "   " trims to "", which fails the second
			// test.
			if (string.IsNullOrEmpty(inputField) || string.IsNullOrEmpty(inputField.Trim()))
			{
				throw new Exception(errorReason);
			}
		}

		private static void ValidateObjectFileExistence(string objectFilePath)
		{
			// An empty path is skipped here; AssertValueSpecified has already rejected it earlier
			// in TryValidateInputData.
			if (!string.IsNullOrEmpty(objectFilePath))
			{
				if (!File.Exists(objectFilePath))
				{
					throw new Exception(ObjProjects.Resources.ObjectFileDoesNotExists);
				}
			}
		}
		#endregion

		#region User Interface Events

		/// <summary>
		/// Callback on Click the projct save browse button in the wizard form
		/// Displays a folder browser dialog and copies the selected folder to textbox
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonBrowseProjectFolderPathClick(object sender, RoutedEventArgs e)
		{
			IDialogService dialogService = ATServiceProvider.DialogService;
			string projectSavePath = null;

			try
			{
				projectSavePath = dialogService.ShowEnhancedFolderBrowserDialog(
					 "Select Location Folder",
					 Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
						  Branding.DisplayName));
			}
			catch (Exception exception)
			{
				// Failures are reported interactively as an error with code 1000. projectSavePath
				// stays null, so the save folder is left as it was.
				ATServiceProvider.StatusService.ReportStatusInteractive(new Status(1000,
					 StatusSeverity.Error,
					 exception.Message,
					 exception));
			}

			// A null result leaves the current save folder unchanged.
			if (projectSavePath != null)
			{
				InputData.ProjectSaveFolderPath = projectSavePath;
			}
		}

		/// <summary>
		/// Callback on Click the object file browse button in the wizard form
		/// Displays a file browser dialog and copies the selected file location to the textbox
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonBrowseObjectFileClick(object sender, RoutedEventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog
			{
				InitialDirectory = GetInitialDirectory(),
				Title = ObjProjects.Resources.SelectObjectFileToDebug,
				Filter = ObjFileFilterFormats,
				FilterIndex = 2,
				RestoreDirectory = true,
				Multiselect = false
			};

			if (fileDialog.ShowModal() == DialogResult.OK)
			{
				InputData.ObjectFilePath = fileDialog.FileName;
				// Remembered so the next browse can start near this file.
				this.initialDirectoryForObjectFilePath =
					 Path.GetDirectoryName(fileDialog.FileName);
			}
		}

		/// <summary>
		/// Returns the initial directory for the object file browse dialog
		/// </summary>
		/// <returns></returns>
		private string GetInitialDirectory()
		{
			// Falls back to the application documents folder when the remembered folder is empty
			// or missing, or when the text box holds neither an existing file nor an existing
			// folder. Otherwise it uses the parent of the text box path. Example: an existing
			// "C:\obj\app.elf" gives "C:\obj", while an existing folder "C:\obj" gives its parent
			// "C:\". Any exception, for example from a malformed path, also falls back to the
			// documents folder.
			string sysInstDir = Installation.GetApplicationMyDocumentsDirectory();
			try
			{
				if (string.IsNullOrEmpty(initialDirectoryForObjectFilePath) || 
					!Directory.Exists(initialDirectoryForObjectFilePath) ||
					!(File.Exists(ObjectFilePathTextBox.Text) || Directory.Exists(ObjectFilePathTextBox.Text)))
				{
					initialDirectoryForObjectFilePath = sysInstDir;
				}
				else
				{
					initialDirectoryForObjectFilePath = Path.GetDirectoryName(ObjectFilePathTextBox.Text);
				}
			}
			catch (Exception)
			{
				//If error fetching the directory, just set it to the application documents directory
				initialDirectoryForObjectFilePath = sysInstDir;
			}
			return initialDirectoryForObjectFilePath;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
		}
		#endregion
	}
}
