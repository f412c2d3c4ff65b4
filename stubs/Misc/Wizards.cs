// Stand-ins for the IDE's project wizard framework (Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards):
// wizard and page contracts, the wizard state, the device selection page and the wizard hosts. The
// hosts show no window here (the wizard pages are WPF): they report the wizard as cancelled.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teltarex.Studio.Services.Device;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;

namespace Teltarex.Studio.Utilities
{
    public enum Platforms
    {
        Native
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions
{
    public class AvrWizardState
    {
        public IEnumerable<DeviceFamily> AllowedFamilies { get; set; }
        public string Device { get; set; }
        public Teltarex.Studio.Utilities.Platforms Platform { get; set; }
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions
{
    /// <summary>Scope around building a heavy page; nothing to relieve here.</summary>
    public sealed class MemoryPressureReliever : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
    public delegate void WizardStateChangedEventHandler<T>(object sender, T state);

    public delegate void WizardPageBackgroundOperationStatusChangedEventHandler(object sender, bool running);

    public class WizardFinishAllowedStatusChangedEventArgs : EventArgs
    {
    }

    public class WizardPreviousAllowedStatusChangedEventArgs : EventArgs
    {
    }

    public class WizardNextAllowedStatusChangedEventArgs : EventArgs
    {
    }

    public class WizardPageNavigationEventArgs : EventArgs
    {
    }

    public class WizardPageCustomizer
    {
        public WizardPageCustomizer(string header, string description, bool isPreviousAllowed, bool isNextAllowed, bool isFinishAllowed, bool isCancelAllowed,
            string previousText, string nextText, string finishText, string cancelText)
        {
            Header = header;
            Description = description;
        }

        public string Header { get; private set; }
        public string Description { get; private set; }
    }

    public interface IAvrWizardPage<T>
    {
        T State { get; set; }
        void Initialize(T state);
        void LoadPage();
        void RefreshPage();
        bool TryLeavePage(out string reason);
        WizardPageCustomizer GetWizardPageCustomizer();
    }

    public interface IAvrWizard<T>
    {
        string Title { get; }
        T State { get; set; }
        IList<IAvrWizardPage<T>> Pages { get; }
        void Initialize(T state);
        void OnWizardFinished();
        bool TryCancelWizard();
    }

    /// <summary>Stand-in for the device selection page (a host page); it refreshes nothing here.</summary>
    public class DeviceSelectionWizardPage : IAvrWizardPage<AvrWizardState>
    {
        public AvrWizardState State { get; set; }
        public void Initialize(AvrWizardState state) { State = state; }
        public void LoadPage() { }
        public void RefreshPage() { }
        public bool TryLeavePage(out string reason) { reason = string.Empty; return !string.IsNullOrEmpty(State?.Device); }
        public WizardPageCustomizer GetWizardPageCustomizer() { return new WizardPageCustomizer("Device Selection", string.Empty, true, false, true, true, "< &Previous", "&Next >", "&Finish", "&Cancel"); }
    }

    /// <summary>Stand-in for the wizard host form: no window here, so the wizard is cancelled.</summary>
    public class AvrProjectWizardHostForm<T> : IDisposable
    {
        public IAvrWizard<T> Wizard { get; set; }

        public DialogResult ShowModal(IWin32Window owner)
        {
            return DialogResult.Cancel;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Stand-in for the single-page wizard host: no window here, so it is closed unanswered.</summary>
    public class AvrControlHost
    {
        public AvrControlHost(AvrWizardState state, IAvrWizardPage<AvrWizardState> page)
        {
            page.Initialize(state);
        }

        public bool? ShowModal()
        {
            return null;
        }
    }
}
