using System;
using System.Windows;
using Teltarex.Studio.UI;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.ViewModel;
using Microsoft.VisualStudio.PlatformUI;
using Teltarex.Studio.Utilities.Shell;
using System.Collections.Generic;
using System.Windows.Controls;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.View
{
	/// <summary>
	/// Interaction logic for ObjProjectRemapperView.xaml
	/// </summary>
	public partial class ObjProjectRemapperView : DialogWindow
	{
		#region Private Fields
		/// <summary>
		/// Dictionary of Object File To Disk Path Mapping
		/// </summary>
		private readonly IDictionary<string, ObjProjFileMapperInfo> _objectFileToDiskFileMapper;
		/// <summary>
		/// FileMapper ViewModel
		/// </summary>
		private ObjFileMapperViewModel _objFileMapperViewModel;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjProjectRemapperView"/> class.
		/// </summary>
		private ObjProjectRemapperView()
		{
			// Both public paths run this first, so named elements exist before DataContext is set.
			this.InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjProjectRemapperView"/> class.
		/// </summary>
		/// <param name="objectFileToDiskFileMapper">Object File To Disk FileMapper</param>
		public ObjProjectRemapperView(IDictionary<string, ObjProjFileMapperInfo> objectFileToDiskFileMapper)
			 : this()
		{
			_objectFileToDiskFileMapper = objectFileToDiskFileMapper;
			// LoadUi must run before DataContext is set, so the grid binds to an already populated
			// view model.
			LoadUi();
			this.DataContext = ObjFileMapperViewModel;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets a value indicating whether we can show remapper dialog.
		/// </summary>
		public bool CanShowRemapper
		{
			get
			{
				// True when at least one mapping's alias path does not exist on disk. Each read
				// checks the disk again.
				return ObjFileMapperViewModel.HasUnMappedFiles;
			}
		}

		#endregion

		#region Public And Protected Properties

		/// <summary>
		/// Gets or sets the object file mapper view model.
		/// </summary>
		public ObjFileMapperViewModel ObjFileMapperViewModel {
			get
			{
				return _objFileMapperViewModel;
			}
			set
			{
				_objFileMapperViewModel = value;
				// Removing before adding keeps a single subscription when the same model is
				// assigned again.
				_objFileMapperViewModel.Close -= ObjFileMapperViewModelClose;
				_objFileMapperViewModel.Close += ObjFileMapperViewModelClose;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Handles the close event of ObjFileMapperViewModel.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void ObjFileMapperViewModelClose(object sender, EventArgs e)
		{
			// Both Finish and Cancel in the view model end up closing this window.
			this.Close();
		}


		/// <summary>
		/// Loads the UI.
		/// </summary>
		private void LoadUi()
		{
			_objFileMapperViewModel = new ObjFileMapperViewModel(_objectFileToDiskFileMapper);
			_objFileMapperViewModel.Close += ObjFileMapperViewModelClose;
		}

		/// <summary>
		/// Handles on help request
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="args">Arguments</param>
		private void onHelpRequest(object sender, RoutedEventArgs args)
		{
			// This F1 keyword selects the help topic that is shown.
			ShellServices.Help().DisplayTopicFromF1Keyword(
				 "Teltarex.VsIde.AvrStudio.Project.ObjectFileForDebugging");
		}
		#endregion

		private void DataGridFileMapping_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{

		}
	}
}
