// Stand-in for the IDE framework's service locator and status reporting (Teltarex.Studio.Services).
// Services are looked up by their service type; the host (or a test) registers them. Status
// reports go to the console.
using System;
using System.Collections.Generic;
using HostStandIns;

namespace Teltarex.Studio.Services
{
    public enum StatusSeverity
    {
        Info,
        Warning,
        Error
    }

    public enum StatusCode
    {
        Ok = 0,
        Warning = 1,
        Error = 2
    }

    public class Status
    {
        public Status(int code, StatusSeverity severity, string message, Exception innerException = null)
        {
            Code = code;
            Severity = severity;
            Message = message;
            InnerException = innerException;
        }

        public int Code { get; private set; }
        public StatusSeverity Severity { get; private set; }
        public string Message { get; private set; }
        public Exception InnerException { get; private set; }
        public string InteractiveMessageTitle { get; set; }
    }

    public interface IStatusService
    {
        void ReportStatus(Status status);
        void ReportStatusInteractive(Status status);
    }

    public interface IDialogService
    {
        object ShowDialog(object owner, string message, string title, string[] buttons);
        string ShowEnhancedFolderBrowserDialog(string title, string initialFolder);
    }

    public interface IStudioInfoService
    {
        string DisplayName { get; }
    }

    /// <summary>Writes every status to the console.</summary>
    public class ConsoleStatusService : IStatusService
    {
        public void ReportStatus(Status status)
        {
            Console.WriteLine("[{0}] {1}", status.Severity, status.Message);
        }

        public void ReportStatusInteractive(Status status)
        {
            Console.WriteLine("[{0}] {1}: {2}", status.Severity, status.InteractiveMessageTitle, status.Message);
        }
    }

    /// <summary>No user is here to answer: every dialog is dismissed.</summary>
    public class DismissingDialogService : IDialogService
    {
        public object ShowDialog(object owner, string message, string title, string[] buttons)
        {
            return null;
        }

        public string ShowEnhancedFolderBrowserDialog(string title, string initialFolder)
        {
            return null;
        }
    }

    public class StudioInfoService : IStudioInfoService
    {
        public string DisplayName { get { return Teltarex.VsIde.AvrStudio.Utils.Branding.DisplayName; } }
    }

    public static class ATServiceProvider
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>
        {
            { typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution), HostSolution.Instance },
            { typeof(Microsoft.VisualStudio.Shell.Interop.SDTE), new HostDte() },
            { typeof(Teltarex.VsIde.AvrStudio.Services.TargetService.STargetService), new Teltarex.VsIde.AvrStudio.Services.TargetService.TargetService() }
        };

        public static IStatusService StatusService { get; set; } = new ConsoleStatusService();
        public static IDialogService DialogService { get; set; } = new DismissingDialogService();
        public static IStudioInfoService StudioInfoService { get; set; } = new StudioInfoService();

        public static TInterface GetService<TService, TInterface>() where TInterface : class
        {
            object service;
            services.TryGetValue(typeof(TService), out service);
            return service as TInterface;
        }
    }
}

namespace Teltarex.Studio.Services.Tool
{
    public static class ToolName
    {
        public const string Simulator = "avrsimulator";
        public const string AvrOneBang = "avrone";
    }
}

namespace Teltarex.Studio.Services.Device
{
    /// <summary>A device family the device selection page can offer.</summary>
    public class DeviceFamily
    {
        public static readonly DeviceFamily AVR8 = new DeviceFamily("AVR 8-bit");
        public static readonly DeviceFamily AVR32 = new DeviceFamily("AVR 32-bit");
        public static readonly DeviceFamily ARM = new DeviceFamily("ARM");

        public static readonly IEnumerable<DeviceFamily> AllFamilies = new[] { AVR8, AVR32, ARM };
        public static readonly IEnumerable<DeviceFamily> Families8BitAVR = new[] { AVR8 };

        private DeviceFamily(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
