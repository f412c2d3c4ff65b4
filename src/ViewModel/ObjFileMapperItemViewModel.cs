using Teltarex.VsIde.AvrStudio.Project.ObjProjects.ViewModelUtils;
using System.Windows.Input;
using Teltarex.Studio.UI.Wizard;
using System.IO;
using Teltarex.Studio.Framework;
using System;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using Teltarex.Studio.Services;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.ViewModel
{
    /// <summary>
    /// Object File Mapper Item View Model
    /// </summary>
	public class ObjFileMapperItemViewModel : ViewModelBase
    {
        #region Private Fields
        /// <summary>
        /// object file mapper info
        /// </summary>
        private ObjProjFileMapperInfo _objProjFileMapperInfo;
        /// <summary>
        /// File Exist Icon
        /// </summary>
        private static BitmapImage _fileExistIcon;
        /// <summary>
        /// File Missing Icon
        /// </summary>
        private static BitmapImage _fileMissingIcon;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjFileMapperItemViewModel"/> class.
        /// </summary>
		private ObjFileMapperItemViewModel()
        {
            // The icons are static and shared by all items. They are loaded once, by the first
            // instance, and both are set under the one null check.
            BrowseFile = new RelayCommand(OpenFileBrowser);
            if (_fileExistIcon == null)
            {
                _fileExistIcon = new BitmapImage(new Uri(@"../Resources/tick.png", UriKind.Relative));
                _fileMissingIcon = new BitmapImage(new Uri(@"../Resources/warning.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjFileMapperItemViewModel"/> class.
        /// </summary>
        public ObjFileMapperItemViewModel(ObjProjFileMapperInfo objProjFileMapperInfo)
            : this()
        {
            // This wraps the caller's info object without copying it, so alias changes land in the
            // dictionary the view was given.
            _objProjFileMapperInfo = objProjFileMapperInfo;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets Icon.
        /// </summary>
        public BitmapImage Icon
        {
            get
            {
                // Only an empty alias shows the warning icon. The file is not checked on disk,
                // unlike MissingCount and ResolvedCount.
                if (string.IsNullOrEmpty(AliasFilePath))
                {
                    return _fileMissingIcon;
                }

                return _fileExistIcon;
            }
        }
        /// <summary>
        /// Gets or sets OrginalFilePath.
        /// </summary>
        public string OrginalFilePath
        {
            get
            {
                return _objProjFileMapperInfo.OrginalFilePathRecordedInObjectFile;
            }
            set
            {
                _objProjFileMapperInfo.OrginalFilePathRecordedInObjectFile = value;
            }
        }
        /// <summary>
        /// Gets or sets AliasFilePath.
        /// </summary>
        public string AliasFilePath
        {
            get
            {
                return _objProjFileMapperInfo.AliasSourceFilePath;
            }
            set
            {
                SetAliasPath(value, true);
            }
        }
        /// <summary>
        /// The event Fires whenever AliasFilePath is Updated
        /// </summary>
		public event EventHandler FilePathUpdated;

        /// <summary>
        /// Sets the alias path.
        /// </summary>
        /// <param name="aliasPath">The alias path.</param>
        /// <param name="informOthers">if set to <c>true</c> [inform others].</param>
        public void SetAliasPath(string aliasPath, bool informOthers)
        {
            // The info object is shared with the dictionary, so the counts and the final copy see
            // the new path at once.
            _objProjFileMapperInfo.AliasSourceFilePath = aliasPath;
            OnPropertyChanged("AliasFilePath");
            OnPropertyChanged("Icon");
            // Only a user choice passes true. Automatic resolution passes false, so it never
            // starts another resolution round.
            if (informOthers)
            {
                if (FilePathUpdated != null)
                {
                    FilePathUpdated(this, new EventArgs());
                }
            }
        }
        /// <summary>
        /// Gets or sets BrowseFile.
        /// Command that opens the file browser.
        /// </summary>
        public ICommand BrowseFile { get; private set; }
       
        /// <summary>
        /// Gets a value indicating whether [should remap file].
        /// </summary>
        public bool ShouldRemapFile
        {
            get
            {
                return _objProjFileMapperInfo.ShouldRemapFile;

            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Opens the file browser.
        /// </summary>
		private void OpenFileBrowser()
		{
			// Instantiate the dialog box
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				Filter = "Source Files (*.c;*.h;*.asm)|*.c;*.h;*.asm;|All Files (*.*)|*.*",
				FilterIndex = 2,
				RestoreDirectory = true,
				Multiselect = false,
				Title = "Remap: " + Path.GetFileName(OrginalFilePath)
			};

			// Filter index 2 selects "All Files", so any file can be picked.
			bool setTheFile = false;

			// Process open file dialog box results
			if (openFileDialog.ShowModal() == DialogResult.OK)
			{
				string selectedFileName = openFileDialog.FileName;

				if (!String.IsNullOrEmpty(selectedFileName))
				{
					string selectedFileNameOnly = Path.GetFileName(selectedFileName);
					string srcPathFileName = Path.GetFileName(OrginalFilePath);

					// File names are compared ignoring case. A mismatch needs the user's
					// confirmation, and only an "Ok" reply accepts the file. A null reply or
					// Cancel discards it.
					if (selectedFileNameOnly.Equals(srcPathFileName, StringComparison.OrdinalIgnoreCase) == false)
					{
						object response = ATServiceProvider.DialogService.ShowDialog(null,
																					 "Selected Filename and Original FileName doesn't match.\nOriginal FileName : " +
																					 srcPathFileName + "\nAlias FileName   : " + selectedFileNameOnly + "\n\nWould you like to proceed further? ",
																					 "TeltarexStudio",
																					 new string[] { "Ok", "Cancel" }
																					 );
						if (response != null && response.Equals("Ok"))
						{
							setTheFile = true;
						}
					}
					else
					{
						setTheFile = true;
					}
				}
			}

			if (setTheFile)
			{
				SetAliasPath(openFileDialog.FileName, true);
			}
		}

        /// <summary>
        /// Resolves the alias path.
        /// </summary>
        /// <param name="originalDir">The original DIR.</param>
        /// <param name="aliasDir">The alias DIR.</param>
        public void ResolveAliasPath(string originalDir, string aliasDir)
        {
            string resolvedFile = ObjFileResolver.Resolve(originalDir, aliasDir, OrginalFilePath, null);
            // A null or empty result leaves the current alias unchanged.
            if (string.IsNullOrEmpty(resolvedFile) == false)
            {
                SetAliasPath(resolvedFile, false);
            }
        }
        #endregion
    }
}
