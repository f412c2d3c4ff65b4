/*
 * Hosts the object-file project creation control as a wizard page. The page shares one wizard
 * state object with the control. It gives the wizard a fixed header and set of buttons. When the
 * user tries to leave, it validates the control's input and raises AllowedDeviceTypesChanged if
 * the control reports a new device set. Loading, refreshing and focusing do nothing on this page.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.ObjProjects.Wizard;
using Teltarex.VsIde.AvrStudio.Utils;
namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects
{
    public sealed partial class ObjProjectCreationWizardPage : UserControl, IAvrWizardPage<AvrWizardState>
    {
        public ObjProjectCreationWizardPage()
        {
            // InitializeComponent runs inside the MemoryPressureReliever using scope, and the
            // reliever is disposed as soon as the designer setup finishes.
            using (new MemoryPressureReliever())
            {
                InitializeComponent();
            }
        }

        #region Event handling done by the wizard.
        //Raise all the event that helps in interaction with the wizard.
        public void RaiseWizardPageUserStateChanged()
        {
            // Each event starts with a no-op handler, so the invocation list is normally
            // non-empty; the check only matters if every handler, including that default, has been
            // removed.
            if (WizardPageUserStateChanged != null && WizardPageUserStateChanged.GetInvocationList().Count() > 0)
            {
                // The sender is always null and the payload is the page's current State, so
                // listeners must read everything they need from the state object.
                this.WizardPageUserStateChanged(null, this.State);
            }
        }

        #endregion

        public void Initialize(AvrWizardState state)
        {
            this.State = state;
            // Page and control get the same object, so edits the control makes to its State are
            // visible through this page's State.
            this.objProjectCreationControl.State = state;
        }

        public WizardPageCustomizer GetWizardPageCustomizer()
        {
            // Each call builds a new customizer that enables Previous, Next and Cancel but
            // disables Finish, so the wizard cannot finish from this page.
            return new WizardPageCustomizer("Object File Path and Project Name Selection",//Wizard Page Header
                                            "Specify the object file path, project name, and project location",//Wizard Page Description
                                            true, //Is Previous allowed.
                                            true, //Is Next Allowed
                                            false, //Is Finish Allowed
                                            true, //Is Cancel Allowed
                                            "< &Previous", //Previous button text
                                            "&Next >", //Next button text
                                            "&Finish", //Finish button text
                                            "&Cancel");//Cancel button text
        }

        public void LoadPage()
        {
        }

        public void RefreshPage()
        {
        }

        public bool TryLeavePage(out string reason)
        {
            // On failed validation the control fills reason and the page refuses to leave.
            if (!this.objProjectCreationControl.TryValidateInputData(out reason))
            {
                return false;
            }
            else if (this.objProjectCreationControl.SetAllowedDeviceTypes())
            {
                // SetAllowedDeviceTypes returning true means the allowed devices changed, so
                // listeners get the control's state with a null sender.
                if (AllowedDeviceTypesChanged != null)
                {
                    this.AllowedDeviceTypesChanged(null, this.objProjectCreationControl.State);
                }
            }
            // Success always clears reason, whether or not device types changed.
            reason = string.Empty;
            return true;
        }

        public void SetFocusToDefaultControl()
        {

        }

        public AvrWizardState State { get; set; }

        /// <summary>
        /// Not assigned in this class, and separate from the object GetWizardPageCustomizer
        /// returns.
        /// </summary>
        public WizardPageCustomizer WizardPageCustomizer { get; set; }

        #region Event Declarations

        /// <summary>
        /// Every event here starts with an empty lambda so raising it without subscribers does
        /// nothing instead of throwing.
        /// </summary>
        public event WizardPageBackgroundOperationStatusChangedEventHandler WizardPageBackgroupOperationStatusChanged = (sender, state) =>
        {
        };

        public event EventHandler<WizardFinishAllowedStatusChangedEventArgs> WizardFinishAllowedStatusChanged = (sender, state) => { };

        public event EventHandler<WizardPreviousAllowedStatusChangedEventArgs> WizardPreviousAllowedStatusChanged = (sender, state) => { };

        public event EventHandler<WizardNextAllowedStatusChangedEventArgs> WizardNextAllowedStatusChanged = (sender, state) => { };

        public event EventHandler<WizardPageNavigationEventArgs> WizardNavigatePage = (sender, args) => { };

        public event WizardStateChangedEventHandler<AvrWizardState> WizardPageUserStateChanged = (sender, state) => { };

        public event WizardStateChangedEventHandler<AvrWizardState> AllowedDeviceTypesChanged = (sender, state) => { };
        #endregion
    }
}
