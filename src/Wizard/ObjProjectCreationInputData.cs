using System.ComponentModel;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.Wizard
{
	/// <summary>
	/// This class acts as the data model for the project creation wizard form.
	/// Each property of the class is bound to the UI elements in the wizard form
	/// </summary>
	public class ObjProjectCreationInputData : INotifyPropertyChanged
	{
		#region Public Fields

		/// <summary>
		/// These strings must equal the property names exactly. OnInputDataPropertyChanged switches
		/// on them, and WPF bindings match raised names by string.
		/// </summary>
		public const string PropertyNameObjectFilePath = "ObjectFilePath";
		public const string PropertyNameProjectName = "ProjectName";
		public const string PropertyNameProjectSaveFolderPath = "ProjectSaveFolderPath";
		public const string PropertyNameIsFolderSearchOptimized = "IsFolderSearchOptimized";
		public const string PropertyNameIsFileAsLink = "IsFileAsLink";

		#endregion

		#region Public Properties

		public string ObjectFilePath {
			get
			{
				return objectFilePath;
			}

			set
			{
				// An event is raised only on a real change, so assigning the same string again
				// notifies no one.
				if (value != this.objectFilePath)
				{
					objectFilePath = value;

					this.OnPropertyChanged(PropertyNameObjectFilePath);
				}
			}
		}

		/// <summary>
		/// This defines the project name property
		/// </summary>
		public string ProjectName {
			get
			{
				return this.projectName;
			}

			set
			{
				if (value != this.projectName)
				{
					projectName = value;

					this.OnPropertyChanged(PropertyNameProjectName);
				}
			}
		}

		/// <summary>
		/// Project save location folder path in file system
		/// </summary>
		public string ProjectSaveFolderPath {
			get
			{
				return projectSaveFolderPath;
			}

			set
			{
				if (value != this.projectSaveFolderPath)
				{
					projectSaveFolderPath = value;

					this.OnPropertyChanged(PropertyNameProjectSaveFolderPath);
				}
			}
		}

		/// <summary>
		/// Whether, if any folder has been added as a new folder root, the rest of the 
		/// solution explorer should be searched for a matching folder tree.
		/// </summary>
		public bool IsFolderSearchOptimized {
			get
			{
				return isFolderSearchOptimized;
			}

			set
			{
				if (value != this.isFolderSearchOptimized)
				{
					isFolderSearchOptimized = value;

					this.OnPropertyChanged(PropertyNameIsFolderSearchOptimized);
				}
			}
		}

		/// <summary>
		/// Whether file is to be added as link
		/// </summary>
		public bool IsFileAsLink {
			get
			{
				return isFileAsLink;
			}

			set
			{
				if (value != this.isFileAsLink)
				{
					isFileAsLink = value;

					this.OnPropertyChanged(PropertyNameIsFileAsLink);
				}
			}
		}

		#endregion


		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			// This does nothing while no handler is attached.
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#region Private Members

		/// <summary>
		/// The strings start empty rather than null.
		/// </summary>
		private string objectFilePath		= string.Empty;
		private string projectName			= string.Empty;
		private string projectSaveFolderPath = string.Empty;
		/// <summary>
		/// Both flags start true, which matches the wizard's initial SameAsProject pattern and
		/// IsLinkFile value.
		/// </summary>
		private bool   isFolderSearchOptimized = true;
		private bool   isFileAsLink = true;
		#endregion
	}
}
