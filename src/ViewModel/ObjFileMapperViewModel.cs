/*
 * Builds the rows of the source remapping dialog from a dictionary of mapping records and keeps
 * the missing and resolved counts current as the user picks files. Each row is an
 * ObjFileMapperItemViewModel built around one dictionary value. When a row's alias path is set
 * with notification, ResolveMissingFiles takes that row's original and alias directories and asks
 * every row that still needs remapping to resolve itself against them, then raises change notices
 * for both counts. Finish copies the files through ObjProjectUtilities and then raises Close,
 * while Cancel only raises Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;

using Teltarex.VsIde.AvrStudio.Project.ObjProjects.ViewModelUtils;
using Teltarex.Studio.UI.Wizard;
using System.Collections;
using System.Windows.Input;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.ViewModel;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.ViewModel
{
    public class ObjFileMapperViewModel : ViewModelBase
    {
        #region Private Variable

        private IDictionary<string, ObjProjFileMapperInfo> ObjectFileToDiskFileMapper;

        /// <summary>
        /// Raised by both Finish and Cancel through CloseForm; ObjProjectRemapperView subscribes to
        /// it and closes its window.
        /// </summary>
        public event EventHandler Close;

        #endregion
        #region Private Members
        private ObservableCollection<ObjFileMapperItemViewModel> _objFileMapperViewItemModels = new ObservableCollection<ObjFileMapperItemViewModel>();
        #endregion
        #region Constructors
        
		/// <summary>
		/// Private so that every instance goes through the public constructor, which runs this one
		/// first to create both commands.
		/// </summary>
		private ObjFileMapperViewModel()
        {
            FinishClick = new RelayCommand(FinishClickedCallBack);
            CancelClick = new RelayCommand(CancelClickedCallBack);
        }

        public ObjFileMapperViewModel(IDictionary<string, ObjProjFileMapperInfo> ObjectFileToDiskFileMapper)
            : this()
        {
            this.ObjectFileToDiskFileMapper = ObjectFileToDiskFileMapper;
            // Rows are built once here, so entries added to the dictionary later never appear in
            // the collection.
            LoadObjFileMapperViewItemModels();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// A collection assigned here raises a change notice, but its rows are not hooked to
        /// ResolveMissingFiles unless they were added by the loader.
        /// </summary>
        public ObservableCollection<ObjFileMapperItemViewModel> ObjFileMapperViewItemModels
        {
            get
            {
                return _objFileMapperViewItemModels;
            }
            set
            {
                _objFileMapperViewItemModels = value;
                OnPropertyChanged("ObjFileMapperViewItemModels");
            }
        }
        /// <summary>
        /// ObjProjectRemapperView reads this to decide whether the dialog needs to be shown at all.
        /// </summary>
        public bool HasUnMappedFiles
        {
            get
            {
                return MissingCount > 0;
            }
        }

        public int MissingCount
        {
            get
            {
                // This probes the file system for every record on each read, so it reflects files
                // created or deleted since the last read. A null or empty alias counts as missing
                // because File.Exists returns false for it.
                return ObjectFileToDiskFileMapper.Where(kv => !File.Exists(kv.Value.AliasSourceFilePath)).Count();
            }
        }

        public int ResolvedCount
        {
            get
            {
                return ObjectFileToDiskFileMapper.Where(kv => File.Exists(kv.Value.AliasSourceFilePath)).Count();
            }
        }
        /// <summary>
        /// Gets or sets CancelClick.
        /// </summary>
        public ICommand CancelClick { get; set; }
        /// <summary>
        /// Gets or sets FinishClick.
        /// </summary>
        public ICommand FinishClick { get; set; }
        #endregion

        #region Private Method

        private void CancelClickedCallBack()
        {
            CloseForm();
        }

        /// <summary>
        /// The copy runs before the close, so if the copy throws, Close is not raised and the
        /// dialog stays open.
        /// </summary>
        private void FinishClickedCallBack()
        {
            ObjProjectUtilities.CopyFilesToProjectDir(ObjectFileToDiskFileMapper);
            CloseForm();
        }

        private void CloseForm()
        {
            if (Close != null)
            {
                Close(this, new EventArgs());
            }
        }
        private void LoadObjFileMapperViewItemModels()
        {
            foreach (var kvp in ObjectFileToDiskFileMapper)
            {
                ObjFileMapperItemViewModel itemViewModel = new ObjFileMapperItemViewModel(kvp.Value);
                // A row raises FilePathUpdated only when its alias is set with notification, from
                // the browse dialog or the AliasFilePath setter. ResolveAliasPath sets paths
                // without notification, so resolving other rows never starts another round.
                itemViewModel.FilePathUpdated += ResolveMissingFiles;
                ObjFileMapperViewItemModels.Add(itemViewModel);
            }
        }

        private void ResolveMissingFiles(object sender, EventArgs e)
        {
            ObjFileMapperItemViewModel updatedItem = sender as ObjFileMapperItemViewModel;

            foreach (ObjFileMapperItemViewModel item in ObjFileMapperViewItemModels)
            {
                if (item.ShouldRemapFile)
                {
                    // Example: if the original path is C:\build\src\main.c and the user picks
                    // D:\work\src\main.c, every row that needs remapping is resolved with
                    // originalDir C:\build\src and aliasDir D:\work\src. The updated row is
                    // included if it still needs remapping.
                    string originalDir = Path.GetDirectoryName(updatedItem.OrginalFilePath);
                    string aliasDir = Path.GetDirectoryName(updatedItem.AliasFilePath);
                    // An alias with no directory part, or a relative one, skips resolution for
                    // this row.
                    if (aliasDir != null && Path.IsPathRooted(aliasDir))
                    {
                        item.ResolveAliasPath(originalDir, aliasDir);
                    }
                }
            }
            RefreshUi();
        }

        /// <summary>
        /// Only the counts are refreshed here, because each row raises its own path and icon
        /// notices in SetAliasPath.
        /// </summary>
        private void RefreshUi()
        {
            OnPropertyChanged("ResolvedCount");
            OnPropertyChanged("MissingCount");
        }
        #endregion
    }
}
