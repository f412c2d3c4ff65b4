using System.ComponentModel;

namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.ViewModelUtils
{
    /// <summary>
    /// View Model Base
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        /// <summary>
        /// Property Changed Event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// On Property Changed
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // This does nothing while no handler is attached. Callers must pass the exact property
            // name, because bindings match on that string.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
