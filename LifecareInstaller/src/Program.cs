/*
 * LifecareInstaller.exe, the setup program: the Control Center starts it from the install media
 * (with -reinstall or nothing), WE.Deploy runs it unattended (-silent, -installationType,
 * -domain). It loads the installation parameters, builds the InstallContext with its prompts answered
 * on the console, runs the prerequisite steps (stopping on a failed one) and then MainInstaller.
 *
 *   LifecareInstaller.exe [Install|Uninstall|Rollback|ActivateFeatures] [parameters file]
 *                         [-reinstall] [-silent] [-installationType type] [-domain domain]
 *
 * The action and the file come before the switches (a switch takes the next word as its value).
 * Default action Install; default file InstallationParameters.xml beside the program. The file's
 * folder is the install media (the package); the TargetDir parameter, else the registry, gives the
 * target. Exit code 0 when the installer succeeded, else 1.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Installers;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites;
using FileLog = PRIVITIA.Welfare.LifecareInstaller.Common.Log.Log;

namespace PRIVITIA.Welfare.LifecareInstaller
{
    public static class Program
    {
        /// <summary>
        /// Without a file argument this name is looked up in the program's own folder (the
        /// AppDomain base directory), not in the current directory.
        /// </summary>
        private const string ParametersFile = "InstallationParameters.xml";
        /// <summary>
        /// Only these four words are taken as actions, compared case-insensitively with the enum
        /// names. Any other positional word becomes the parameters file.
        /// </summary>
        private static readonly InstallationAction[] Actions =
            { InstallationAction.Install, InstallationAction.Uninstall, InstallationAction.Rollback, InstallationAction.ActivateFeatures };
        /// <summary>
        /// Messages, prompt questions and the ConsoleLog all write through this one wrapper, while
        /// answers are read straight from System.Console.
        /// </summary>
        private static readonly IConsole Out = new ConsoleImpl();

        public static int Main(string[] args)
        {
            var cmdLine = new CmdLine();
            var reinstall = new CmdLineParameter("reinstall", false, "Install again the version already installed.");
            var silent = new CmdLineParameter("silent", false, "Unattended: nothing is asked.");
            var installationType = new CmdLineString("installationtype", false, "Installation type, e.g. NewCustomer.");
            var domain = new CmdLineString("domain", false, "Install this domain only.");
            bool sysLogUsed = false;
            // Set by the first log item created through SysLogBase anywhere in the run; the
            // finally block reads it.
            SysLogBase.PreCreateLogItem += (sender, e) => sysLogUsed = true;
            try
            {
                cmdLine.RegisterParameter(new CmdLineParameter[] { reinstall, silent, installationType, domain });
                InstallationAction action = InstallationAction.Install;
                string parametersFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ParametersFile);
                // Each positional word is tested as an action first. With two action words the
                // last one wins, and with two other words the last one is the file. For example,
                // "uninstall other.xml" gives Uninstall with other.xml.
                foreach (string arg in cmdLine.Parse(args))
                {
                    var named = Actions.Where(a => a.ToString().Equals(arg, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (named.Any())
                        action = named[0];
                    else
                        parametersFile = arg;
                }

                // The path is made absolute against the current directory first, because a
                // relative name such as other.xml cannot build an absolute Uri.
                var parameters = new InstallationParametersXml(new Uri(Path.GetFullPath(parametersFile)));
                // The installationType switch is passed whether or not it was given; the domain
                // switch only when present.
                parameters.SetInstallationType(installationType);
                if (domain.Exists)
                    parameters.SetSingleDomain(domain);

                // Without -silent the three prompt delegates are the console methods below. With
                // it they are null, so none of those readers is ever called.
                bool interactive = !silent.Exists;
                var context = new InstallContext
                {
                    InstallationParameters = parameters,
                    Reinstall = reinstall.Exists,
                    OnInstallationStart = (type, systems, actions) => Out.WriteLine(string.Format("{0}: {1} systems, {2} actions", type, systems, actions)),
                    OnSystemStart = (system, phase, index) => Out.WriteLine(string.Format("{0} {1}", phase, system.Name)),
                    OnSystemFinish = (system, phase, offset) => Out.WriteLine(string.Format("{0} {1} done", phase, system.Name)),
                    OnActionProgress = (status, phase, index, count) => Out.WriteLine(string.Format("  [{0}/{1}] {2}", index, count, status)),
                    Prompt = interactive ? Ask : (PromptDelegate)null,
                    DatabasePrompt = interactive ? AskDatabase : (InstallContext.DatabasePromptDelegate)null,
                    PasswordPrompt = interactive ? AskPassword : (InstallContext.PasswordPromptDelegate)null
                }.WithTargetDir(parameters.GetValue("TargetDir", ""));
                // Built once the context exists, since it reads the context's InstallLogDirectory
                // and InstallId. The file log keeps Verbose entries, which the console log drops.
                context.Log = new DuplexLog(new FileLog(LogEventType.Verbose, context.InstallLogDirectory, context.InstallId), new ConsoleLog(Out));
                // The package folder is the parameters file's own folder, taken from the absolute
                // path as above.
                context.WithPackage(Path.GetDirectoryName(Path.GetFullPath(parametersFile)));

                Out.WriteLine("Prerequisites:");
                // Steps are validated in the factory's order and each one's status is printed.
                // Instructions are printed only for a status other than Valid. An Invalid step
                // ends the run with exit code 1 before the installer starts; other non-Valid
                // statuses are only reported and the loop goes on.
                foreach (IPrerequisiteStep step in PrerequisiteStepCollectionFactory.Create(context))
                {
                    step.Validate();
                    Out.WriteLine(string.Format("  {0}: {1}", step.Status, step.Name));
                    if (step.Status != PrerequisiteStepStatus.Valid && !string.IsNullOrEmpty(step.Instructions))
                        Out.WriteLine("    " + step.Instructions);
                    if (step.Exception != null)
                        Out.WriteLine("    " + step.Exception.Message);
                    if (step.Status == PrerequisiteStepStatus.Invalid)
                        return 1;
                }

                var installer = new MainInstaller(context);
                bool success = true;
                // Only Install's return value sets success. Uninstall, Rollback and
                // ActivateFeatures leave it true, so for them only an exception, caught below,
                // turns the exit code into 1.
                switch (action)
                {
                    case InstallationAction.Install: success = installer.Install(); break;
                    case InstallationAction.Uninstall: installer.Uninstall(); break;
                    case InstallationAction.Rollback: installer.Rollback(); break;
                    // Since Actions holds just four values, the default branch is reached only by
                    // ActivateFeatures.
                    default: installer.ActivateFeatures(); break;
                }
                Out.WriteLine(action + (success ? " succeeded." : " failed."));
                return success ? 0 : 1;
            }
            catch (CmdLineException e)
            {
                // A bad command line prints the error followed by the help text built from the
                // registered switches.
                Out.WriteLine(e.Message + cmdLine.HelpScreen());
                return 1;
            }
            catch (Exception e)
            {
                // Any other exception, from loading the parameters onwards, prints just its
                // message.
                Out.WriteLine(e.Message);
                return 1;
            }
            finally
            {
                // PRIVITIA.Welfare.Common's SysLog keeps the process alive with its dispatcher thread once anything was
                // logged; StopLogging on a run that logged nothing would start that dispatcher.
                if (sysLogUsed)
                    SysLogBase.StopLogging();
            }
        }

        /// <summary>
        /// Joins title and message with ": " and offers the answers of the button set; an unknown
        /// set offers Ok alone.
        /// </summary>
        private static PromptResult Ask(string title, string message, PromptButtons buttons)
        {
            switch (buttons)
            {
                case PromptButtons.OkCancel: return Choose(title + ": " + message, PromptResult.Ok, PromptResult.Cancel);
                case PromptButtons.AbortRetryIgnore: return Choose(title + ": " + message, PromptResult.Abort, PromptResult.Retry, PromptResult.Ignore);
                case PromptButtons.RetryCancel: return Choose(title + ": " + message, PromptResult.Retry, PromptResult.Cancel);
                default: return Choose(title + ": " + message, PromptResult.Ok);
            }
        }

        /// <summary>
        /// Offers only the answers whose flag is set, always in the order Abort, Retry, Ignore. For
        /// example, abort=false, retry=true and ignore=true offers Retry/Ignore.
        /// </summary>
        private static PromptResult AskDatabase(string message, bool ignore, bool abort, bool retry)
        {
            var choices = new[] { abort ? PromptResult.Abort : PromptResult.None, retry ? PromptResult.Retry : PromptResult.None, ignore ? PromptResult.Ignore : PromptResult.None };
            return Choose(message, choices.Where(c => c != PromptResult.None).ToArray());
        }

        /// <summary>
        /// Asks until an answer names one of the choices (its first letters will do). At the end of
        /// the input the safest choice is taken: Abort, else Cancel, else the first.
        /// </summary>
        private static PromptResult Choose(string question, params PromptResult[] choices)
        {
            // An empty or unmatched answer repeats the question. On a shared prefix the earlier
            // choice wins, so "r" among Abort/Retry/Ignore gives Retry.
            while (true)
            {
                Out.WriteLine(question + " [" + string.Join("/", choices) + "]");
                string answer = Console.ReadLine();
                // ReadLine gives null once input ends, for example when redirected input is used
                // up; without this test the loop would ask forever.
                if (answer == null)
                    return choices.Contains(PromptResult.Abort) ? PromptResult.Abort
                        : choices.Contains(PromptResult.Cancel) ? PromptResult.Cancel : choices.FirstOrDefault();
                answer = answer.Trim();
                // The Length test is needed because every name starts with the empty string, so a
                // blank line would otherwise pick the first choice.
                var chosen = choices.Where(c => answer.Length > 0 && c.ToString().StartsWith(answer, StringComparison.OrdinalIgnoreCase)).ToList();
                if (chosen.Any())
                    return chosen[0];
            }
        }

        /// <summary>
        /// With redirected input the password is read as a plain line, empty at the end of input.
        /// Otherwise keys are read without echo until Enter.
        /// </summary>
        private static string AskPassword(string message)
        {
            Out.WriteLine(message);
            if (Console.IsInputRedirected)
                return Console.ReadLine() ?? string.Empty;
            var password = new StringBuilder();
            for (var key = Console.ReadKey(true); key.Key != ConsoleKey.Enter; key = Console.ReadKey(true))
            {
                // Backspace removes the last character and is ignored when nothing has been typed.
                if (key.Key != ConsoleKey.Backspace)
                    password.Append(key.KeyChar);
                else if (password.Length > 0)
                    password.Length--;
            }
            return password.ToString();
        }
    }
}
