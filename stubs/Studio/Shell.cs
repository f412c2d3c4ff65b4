// Stand-ins for the IDE framework's shell helpers, logger, recent-project list, usage metrics,
// dialog helpers and project-name rules (Teltarex.Studio.*).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.Studio.Services;

namespace Teltarex.Studio.Utilities.Shell
{
    public static class ShellServices
    {
        public static IVsSolution IVsSolution()
        {
            return ATServiceProvider.GetService<SVsSolution, IVsSolution>();
        }

        public static EnvDTE.DTE DTE()
        {
            return ATServiceProvider.GetService<SDTE, EnvDTE.DTE>();
        }

        public static HelpService Help()
        {
            return new HelpService();
        }
    }

    /// <summary>Stand-in for the IDE help: no help viewer here, the topic is printed.</summary>
    public class HelpService
    {
        public void DisplayTopicFromF1Keyword(string keyword)
        {
            Console.WriteLine("Help topic: " + keyword);
        }
    }
}

namespace Teltarex.Studio.Framework
{
    public static class Logger
    {
        public static void LogError(Status status)
        {
            Console.Error.WriteLine("error {0}: {1}", status.Code, status.Message);
        }
    }

    public static class CommonDialogExtensions
    {
        public static DialogResult ShowModal(this CommonDialog dialog)
        {
            return dialog.ShowDialog();
        }
    }
}

namespace Teltarex.Studio.Internal
{
    /// <summary>Stand-in for the start page and recent-project list of the IDE.</summary>
    public static class AvrMRUListUpdater
    {
        public static readonly List<string> ProjectMruList = new List<string>();

        public static void ShowStartPage()
        {
        }

        public static void AddToProjectMruList(string solutionFile)
        {
            ProjectMruList.Remove(solutionFile);
            ProjectMruList.Insert(0, solutionFile);
        }
    }
}

namespace Teltarex.AVRStudio.Branding.UsageExperiencePackage
{
    /// <summary>Service type of the usage metrics service; no metrics service is registered here.</summary>
    public class SMetricService
    {
    }

    public interface IMetricService
    {
        void LogAsync(string eventName, Dictionary<string, string> properties);
    }

    public static class MetricHelpers
    {
        public static string GetMachineId()
        {
            return Environment.MachineName;
        }
    }
}

namespace Teltarex.Studio.Project
{
    /// <summary>The rules the wizard's messages state for a project name and its location.</summary>
    public static class ProjectCreationValidator
    {
        /// <summary>Alphanumeric characters only, no spaces.</summary>
        public static bool ValidateProjectName(string projectName)
        {
            return !string.IsNullOrEmpty(projectName) && projectName.All(char.IsLetterOrDigit);
        }

        /// <summary>A full path to a folder.</summary>
        public static bool ValidateProjectLocation(string location)
        {
            try
            {
                return Path.IsPathRooted(location) && Path.GetFullPath(location) != null && !File.Exists(location);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace Teltarex.Studio.UI.Wizard
{
    public class RelayCommand : ICommand
    {
        private readonly Action execute;

        public RelayCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}
