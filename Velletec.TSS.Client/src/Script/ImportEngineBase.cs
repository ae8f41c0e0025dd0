/*
 * Turns script lines into a list of runnable import commands and supplies the shared pieces those
 * commands run with. Parse reads each line, splits off the command word, looks it up in the
 * StringToCommand table, optionally reshapes the arguments through a transform, and records the
 * matching sync or async handler. Import lines pull in other script files recursively, bracketed
 * by echo commands. Unknown commands and unreadable imports become invalid placeholder commands
 * instead of stopping the parse. ImportContext carries the state shared between commands, and
 * WriteReturnItemIfPresent reports each command's status through an optional callback.
 */
using Velletec.TSS.Client.Abstractions;
using Velletec.Database.Abstractions;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Velletec.TSS.Client.Script
{
    using AbstractionsEnums = Velletec.TSS.Client.Abstractions;

    /// <summary>
    /// Base for script-driven import engines: holds the command table, the parser and a few
    /// handlers that only touch the context or the process.
    /// </summary>
    public class ImportEngineBase
    {
        #region Types

        /// <summary>
        /// Synchronous handler signature; it receives the context shared by all commands of a run
        /// and the arguments Parse produced for one line.
        /// </summary>
        protected delegate ImportStatus ImportCommandFunc(IImportContext context, string[] arguments);
        /// <summary>
        /// Argument reshaper called by Parse with the whole trimmed script line and the split
        /// arguments; its return value replaces the arguments.
        /// </summary>
        public delegate string[] ImportArgumentFunc(string command, string[] arguments);


        /// <summary>
        /// One parsed script line ready to run: the handler, its arguments and flags copied from
        /// the command table entry.
        /// </summary>
        protected class ImportCommand
        {
            /// <summary>
            /// Commands default to valid and needing a connection; Parse clears IsValid only for
            /// placeholders, and CreateEchoCommand clears IsConnectionRequired.
            /// </summary>
            public ImportCommand()
            {
                IsValid = true;
                IsConnectionRequired = true;
            }
            public string Command { get; set; }
            public ImportCommandFunc Func { get; set; }
            /// <summary>
            /// Async alternative to Func; Parse copies both from the table entry, so either or both
            /// may be set.
            /// </summary>
            public Func<IImportContext, string[], Task<ImportStatus>> FuncAsync { get; set; }
            /// <summary>
            /// False marks a placeholder built for an unknown command or an unreadable import file;
            /// its Func only returns a status with code 0.
            /// </summary>
            public bool IsValid { get; set; }
            public string[] Arguments { get; set; }
            public bool IsConnectionRequired { get; set; }
        }

        protected class ImportCommands
        {
            public ImportCommands()
            {
                Commands = new List<ImportCommand>();
            }
            public List<ImportCommand> Commands { get; private set; }
        }

        /// <summary>
        /// Security service that also carries a SqlConnection, so commands can reach both through
        /// one context member.
        /// </summary>
        protected interface ISecurityServiceEx : ISecurityService, IDisposable
        {
            SqlConnection Connection { get; set; }
        }

        /// <summary>
        /// Wrapper that forwards every ISecurityService member to the wrapped instance and adds the
        /// Connection property.
        /// </summary>
        protected class SecurityServiceEx : ISecurityServiceEx
        {
            private readonly ISecurityService _securityService;

            public SqlConnection Connection { get; set; }

            public SecurityServiceEx(ISecurityService securityService, SqlConnection connection)
            {
                _securityService = securityService;
                Connection = connection;
            }

            /// <summary>
            /// Disposes the wrapped service only; the Connection is not disposed here.
            /// </summary>
            public void Dispose()
            {
                _securityService.Dispose();
            }

            #region Delegation

            public string TssDomain => _securityService.TssDomain;

            public string HostName => _securityService.HostName;

            public int Port => _securityService.Port;

            public string UserId => _securityService.UserId;

            public ISecurityObject Role => _securityService.Role;

            public SecurityId SecurityId => _securityService.SecurityId;

            public string GetProperty(string key)
            {
                return _securityService.GetProperty(key);
            }

            public void SetProperty(string key, string value)
            {
                _securityService.SetProperty(key, value);
            }

            public Task<Status> GetStatusAsync()
            {
                return _securityService.GetStatusAsync();
            }

            public Task ConnectAsync(string userId, string password)
            {
                return _securityService.ConnectAsync(userId, password);
            }

            public Task ActivateRoleAsync(string role)
            {
                return _securityService.ActivateRoleAsync(role);
            }

            public Task<ISecurityObject> CreateObjectAsync(string id, SecurityObjectType type)
            {
                return _securityService.CreateObjectAsync(id, type);
            }

            public Task<ISecurityObject> OpenObjectAsync(string id, SecurityObjectType type, OpenAttribute attribute)
            {
                return _securityService.OpenObjectAsync(id, type, attribute);
            }

            public Task<bool> DeleteObjectAsync(string id, SecurityObjectType type, DeleteAttribute attribute)
            {
                return _securityService.DeleteObjectAsync(id, type, attribute);
            }

            public Task<string> GetEdlevoDataRolesWithGroupsAsync(IEnumerable<string> roleIds, bool onlyVisibleFunctions)
            {
                return _securityService.GetEdlevoDataRolesWithGroupsAsync(roleIds, onlyVisibleFunctions);
            }

            public Task<string> GetEdlevoDataRolesWithGroupsFromUrlsAsync(IEnumerable<string> functionIds, bool onlyVisibleFunctions)
            {
                return _securityService.GetEdlevoDataRolesWithGroupsFromUrlsAsync(functionIds, onlyVisibleFunctions);
            }

            public Task<string> GetEdlevoDataRolesAsync(IEnumerable<string> roleIds, bool onlyVisibleFunctions)
            {
                return _securityService.GetEdlevoDataRolesAsync(roleIds, onlyVisibleFunctions);
            }

            public Task<string> GetEdlevoDataRolesFromUrlsAsync(IEnumerable<string> functionIds, bool onlyVisibleFunctions)
            {
                return _securityService.GetEdlevoDataRolesFromUrlsAsync(functionIds, onlyVisibleFunctions);
            }

            public Task<bool> IsObjectAsync(string id, SecurityObjectType type)
            {
                return _securityService.IsObjectAsync(id, type);
            }

            public Task<IEnumerable<ILogItem>> GetLogItemsAsync(string logTime)
            {
                return _securityService.GetLogItemsAsync(logTime);
            }

            public Task WriteLogAsync(string text, int type)
            {
                return _securityService.WriteLogAsync(text, type);
            }

            public Task DeleteLogAsync(string logTime)
            {
                return _securityService.DeleteLogAsync(logTime);
            }

            public Task<bool> VerifyPasswordAsync(string password)
            {
                return _securityService.VerifyPasswordAsync(password);
            }

            public Task<bool> SetPasswordAsync(string oldPassword, string newPassword)
            {
                return _securityService.SetPasswordAsync(oldPassword, newPassword);
            }

            public Task<string> LookupUserIdAsync(string idType, string id)
            {
                return _securityService.LookupUserIdAsync(idType, id);
            }

            public Task<IdAndType> LookupPersonIdAsync(string userId)
            {
                return _securityService.LookupPersonIdAsync(userId);
            }

            public Task<string> CreateTokenAsync(string clientId, string scope, TimeSpan lifetime, IDictionary<string, string> properties)
            {
                return _securityService.CreateTokenAsync(clientId, scope, lifetime, properties);
            }

            public Task<string> CreateIdentityAsync(string userId, IDictionary<string, string> properties)
            {
                return _securityService.CreateIdentityAsync(userId, properties);
            }

            public Task RemoveIdentityAsync(string identityKey)
            {
                return _securityService.RemoveIdentityAsync(identityKey);
            }

            public Task<string> CreateArtifactAsync(string identityKey)
            {
                return _securityService.CreateArtifactAsync(identityKey);
            }

            public Task<IEnumerable<string>> GetLifecareDataAsync(string userId, IEnumerable<string> groupsFilter, IEnumerable<string> rolesFilter, IEnumerable<string> urlsFilter)
            {
                return _securityService.GetLifecareDataAsync(userId, groupsFilter, rolesFilter, urlsFilter);
            }

            public Task<IEnumerable<string>> GetLifecareDataForRoleAsync(string userId, string role, IEnumerable<string> groupsFilter, IEnumerable<string> rolesFilter, IEnumerable<string> urlsFilter)
            {
                return _securityService.GetLifecareDataForRoleAsync(userId, role, groupsFilter, rolesFilter, urlsFilter);
            }

            public Task<bool> GetLifecareAnyUrlAsync(string userId, string urlFilter)
            {
                return _securityService.GetLifecareAnyUrlAsync(userId, urlFilter);
            }

            public Task<bool> ResetCaches()
            {
                return _securityService.ResetCaches();
            }

            public Task<string> ExportCaches()
            {
                return _securityService.ExportCaches();
            }

            public Task CompressServerAsync()
            {
                return _securityService.CompressServerAsync();
            }

            public Task LockServerAsync()
            {
                return _securityService.LockServerAsync();
            }

            public Task UnlockServerAsync()
            {
                return _securityService.UnlockServerAsync();
            }

            #endregion
        }

        /// <summary>
        /// Mutable state shared by all commands of one run, such as the current domain, host and
        /// security service.
        /// </summary>
        protected class ImportContext : IImportContext
        {
            public ISecurityServiceEx SecurityService { get; set; }
            public bool CloseSecurityService { get; set; }
            public bool IsConnected { get; set; }
            public string CurrentCommand { get; set; }
            public string Domain { get; set; }
            public string Host { get; set; }
            public string WorkingDirectory { get; private set; }
            public ISecurityObject LookInRole { get; set;}
            public SqlConnection Connection { get; set; }

            /// <summary>
            /// The wrapper is always created, even when securityService is null; IsConnected then
            /// starts false, so callers should check it before using SecurityService.
            /// </summary>
            public ImportContext(ISecurityService securityService, SqlConnection connection)
            {
                SecurityService = new SecurityServiceEx(securityService, connection);
                IsConnected = securityService != null;
                Domain = string.Empty;
                // Captured once here; CmdSetCurrentDirectory changing the process directory later
                // does not update this value.
                WorkingDirectory = Directory.GetCurrentDirectory();

            }

            /// <summary>
            /// Releases the role opened for lookups; the security service is disposed only when
            /// CloseSecurityService was set, otherwise it stays with its owner and remains usable.
            /// </summary>
            public Task CloseAsync()
            {
                if (LookInRole != null)
                {
                    LookInRole.Dispose();
                    LookInRole = null;
                }
                if (CloseSecurityService)
                {
                    SecurityService.Dispose();
                    SecurityService = null;
                    // Reset so a second CloseAsync does not try to dispose the null service.
                    CloseSecurityService = false;
                }
                
                IsConnected = false;
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Command table entry: maps a command word to its handlers, its connection need and an
        /// optional argument transform, all copied by Parse into each ImportCommand.
        /// </summary>
        protected class FuncAndTransform
        {
            public FuncAndTransform()
            {
                IsConnectionRequired = true;
            }
            public ImportCommandFunc Func { get; set; }
            public Func<IImportContext, string[], Task<ImportStatus>> FuncAsync { get; set; }
            public bool IsConnectionRequired { get; set; }
            public ImportArgumentFunc Transform { get; set; }
        }

        /// <summary>
        /// Context view handed to handlers; it does not expose the Connection property of
        /// ImportContext.
        /// </summary>
        protected interface IImportContext
        {
            ISecurityServiceEx SecurityService { get; set; }
            bool CloseSecurityService { get; set; }
            bool IsConnected { get; set; }
            string CurrentCommand { get; set; }
            string Domain { get; set; }
            string Host { get; set; }
            string WorkingDirectory { get; }
            ISecurityObject LookInRole { get; set; }

            Task CloseAsync();
        }
        #endregion

        #region Constants

        /// <summary>
        /// Encoding used for imported script files when Parse is given none.
        /// </summary>
        protected const string DefaultEncoding = "LATIN1";

        #endregion Constants

        #region Members

        /// <summary>
        /// Both the pipe and a newline separate fields, so an argument can never contain either
        /// character.
        /// </summary>
        private readonly char[] _separators = new char[] {'|', '\n'};

        #endregion Members

        #region Properties
        /// <summary>
        /// Optional output callback; when null, WriteReturnItemIfPresent writes nothing.
        /// </summary>
        public WriteReturnItem WriteReturnItem { get; set; }
        #endregion Properties

        #region Public and Protected Methods

        /// <summary>
        /// Converts script lines into commands in order, recursing for import lines; nested imports
        /// resolve against the same basePath and encoding as the top-level call.
        /// </summary>
        protected ImportCommands Parse(IEnumerable<string> commands, string basePath = ".", Encoding encoding = null)
        {
            var result = new ImportCommands();

            foreach (var command in commands)
            {
                // Blank lines and lines whose first non-blank characters are // produce no
                // command.
                if (string.IsNullOrWhiteSpace(command) || command.TrimStart().StartsWith("//"))
                {
                    continue;
                }

                var scriptLine = command.TrimEnd();
                // Type strings are replaced before splitting, so both the command word and the
                // arguments see the replaced text.
                scriptLine = SecurityObjectTypeUtil.ReplaceAllTypeStrings(scriptLine);
                // At most two parts: the command word and the unsplit rest, e.g. "setdomain|abc|x"
                // gives ["setdomain", "abc|x"].
                var arguments = scriptLine.Split(_separators, 2);

                switch (arguments[0].ToLowerInvariant())
                {
                    case "import":
                        if (arguments.Length < 2)
                        {
                            throw new ImportException("import", scriptLine);
                        }

                        // Declared outside the try so the IOException handler can name the file in
                        // its message.
                        var importFile = "";
                        try
                        {
                            importFile = System.IO.Path.Combine(basePath, arguments[1]);
                            var currentLines = System.IO.File.ReadAllLines(importFile, encoding != null ? encoding : System.Text.Encoding.GetEncoding(DefaultEncoding));
                            // Recursive parse of the imported file; errors other than IOException
                            // inside it surface through the catch below as an ImportException for
                            // this import line.
                            var currentCommands = this.Parse(currentLines, basePath, encoding);
                            // Echo commands around the imported commands print begin and end
                            // markers when the script runs, without needing a connection.
                            result.Commands.Add(this.CreateEchoCommand(string.Format("\n// BEGIN - {0}\n", importFile)));
                            result.Commands.AddRange(currentCommands.Commands);
                            result.Commands.Add(this.CreateEchoCommand(string.Format("\n// END - {0}\n", importFile)));
                        }
                        catch (System.IO.IOException ioException)
                        {
                            string fileNotFoundImportCommandText; 
                            // Missing file or directory gives a short message; other IO failures
                            // include the exception text.
                            if (ioException is System.IO.FileNotFoundException || ioException is System.IO.DirectoryNotFoundException)
                                fileNotFoundImportCommandText = string.Format("Import('{0}'). File not found", importFile);
                            else
                                fileNotFoundImportCommandText = string.Format("Import('{0}'). Failed to read due to: {1}", importFile, ioException.Message);

                            // If import command can't be found, sets up a dummy command for error handling.
                            var importCommand = new ImportCommand()
                            {
                                Command = string.Format("{0} ({1})", scriptLine, fileNotFoundImportCommandText),
                                Func = (c, a) => new ImportStatus() {Code = 0, Command = fileNotFoundImportCommandText},
                                IsValid = false
                            };
                            // The failing import becomes an invalid command so parsing continues
                            // with the next line.
                            result.Commands.Add(importCommand);
                        }
                        catch (Exception exception)
                        {
                            // Any non-IO failure, including an ImportException thrown by a
                            // transform in the imported file, stops the whole parse.
                            throw new ImportException("import", scriptLine, exception);
                        }
                        break;
                    default:
                        // StringToCommand must be assigned before Parse is called; lookup is
                        // case-insensitive because both the keys used and the word are
                        // lower-cased.
                        if (StringToCommand.ContainsKey(arguments[0].ToLowerInvariant()))
                        {
                            // The rest of the line is split on every separator, e.g. "abc|x" gives
                            // ["abc", "x"]; empty fields stay in as empty strings unless a
                            // transform removes them.
                            var importArguments = arguments.Length > 1
                                ? arguments[1].Split(this._separators)
                                : new string[0];
                            var importFuncAndTransform = this.StringToCommand[arguments[0].ToLowerInvariant()];
                            if (importFuncAndTransform.Transform != null)
                            {
                                // The transform may throw, as TransformWriteData does, and that
                                // aborts Parse.
                                importArguments = importFuncAndTransform.Transform(scriptLine, importArguments);
                            }
                            var lookupCommand = new ImportCommand()
                                                    {
                                                        Arguments = importArguments,
                                                        Command = scriptLine,
                                                        Func = importFuncAndTransform.Func,
                                                        FuncAsync = importFuncAndTransform.FuncAsync,
                                                        IsConnectionRequired = importFuncAndTransform.IsConnectionRequired
                                                    };
                            result.Commands.Add(lookupCommand);
                        }
                        else
                        {
                            // If command can't be found, sets up a dummy command for error handling.
                            var unknownCommandString = string.Format("Unknown command: {0}", scriptLine);
                            // Unknown words become an invalid command whose handler returns code 0
                            // with the "Unknown command" text, so the run can report it in
                            // sequence.
                            var unknownCommand = new ImportCommand()
                            {
                                Command = string.Format("{0} (Unknown)", scriptLine),
                                Func = (c, a) => new ImportStatus() { Code = 0, Command = unknownCommandString },
                                IsValid = false
                            };
                            result.Commands.Add(unknownCommand);
                        }
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Drops empty fields, e.g. ["a", "", "b"] becomes ["a", "b"].
        /// </summary>
        protected string[] TransformEmpty(string command, string[] arguments)
        {
            return arguments.Where(a => a.Length > 0).ToArray();
        }

        /// <summary>
        /// Normalises writedata arguments to exactly seven entries: four leading fields, option,
        /// name and flags.
        /// </summary>
        protected string[] TransformWriteData(string command, string[] argumentsIn)
        {
            // Empty fields are removed before positions are read, so an empty field shifts every
            // later argument one place left.
            var arguments = argumentsIn.Where(a => a.Length > 0).ToArray();

            // Fewer than five non-empty fields cannot fill the four leading fields plus the
            // option.
            if (arguments.Length < 5)
            {
                throw new ImportException("writedata", command);
            }

            // If filename and flags are omitted, they are added as empty strings
            var option = arguments.Skip(4).FirstOrDefault() ?? "";
            // A missing name or flags becomes an empty string, so the returned array always has
            // seven entries; any fields after the seventh are dropped.
            var name = arguments.Skip(5).FirstOrDefault() ?? "";
            var flags = arguments.Skip(6).FirstOrDefault() ?? "";
            // Only for the case-insensitive "files" option are names longer than 32 characters
            // shortened; other options keep the name as given.
            if (option.Equals("files", StringComparison.InvariantCultureIgnoreCase) && name.Length > 32)
            {
                // Have to shorten string *after* writing into flags
                flags = string.Format("{0};ln={1}", flags, name);
                // The hash is taken of the upper-cased name, so names that differ only in case get
                // the same suffix.
                var hashKey = TitanInterop.HashKey(name.ToUpperInvariant());
                var hashValue = hashKey.ToString("X8");
                // Keeps enough leading characters for the hash to end the name at 32 characters;
                // with an eight-digit hash, a 40-character name keeps its first 24 characters plus
                // the hash.
                name = string.Format("{0}{1}", name.Substring(0, 32 - hashValue.Length), hashValue);
            }

            return new string[] { arguments[0], arguments[1], arguments[2], arguments[3], option, name, flags};
        }

        /// <summary>
        /// Reports one command status through WriteReturnItem: output text first, then a "code =
        /// command description" line.
        /// </summary>
        protected void WriteReturnItemIfPresent(ImportStatus status)
        {
            if (WriteReturnItem == null)
            {
                return;
            }
            // Output is written with the Description appended after a space; echo statuses have no
            // Description, so only a trailing space follows.
            if (status.Output != null)
            {
                WriteReturnItem(status.Output + " " + status.Description);
            }
            // int.MaxValue is the code CmdEcho sets, so echo commands print only their output and
            // no status line.
            if ((int)status.Code != int.MaxValue)
            {
                WriteReturnItem(string.Format("{0} = {1} {2}", status.Code, status.Command, status.Description));
            }
        }

        #endregion

        #region Non-Public Methods
        /// <summary>
        /// Builds a command that just prints the message; Command stays null and IsValid keeps its
        /// true default, and no connection is needed to run it.
        /// </summary>
        private ImportCommand CreateEchoCommand(string message)
        {
            var echoCommand = new ImportCommand();
            echoCommand.Arguments = new string[] { message };
            echoCommand.Func = this.CmdEcho;
            echoCommand.IsConnectionRequired = false;
            return echoCommand;
        }

        /// <summary>
        /// Returns the message as output with code int.MaxValue, which WriteReturnItemIfPresent
        /// treats as "print output only".
        /// </summary>
        private ImportStatus CmdEcho(IImportContext context, string[] arguments)
        {
            return new ImportStatus() { Code = (StatusCode)int.MaxValue, Output = arguments[0] };
        }
        #endregion

        /// <summary>
        /// Command table keyed by lower-case command word; Parse reads it for every non-import
        /// line.
        /// </summary>
        protected Dictionary<string, FuncAndTransform> StringToCommand;

        /// <summary>
        /// Changes the working directory of the whole process, which affects later relative paths,
        /// not just this import run.
        /// </summary>
        protected static ImportStatus CmdSetCurrentDirectory(IImportContext context, string[] arguments)
        {
            // Throws on an empty argument list; after Parse the list is only empty when the line
            // had no separator or a transform removed every field.
            if ((arguments.Length < 1))
            {
                throw new ImportException("setcurrentdirectory", context.CurrentCommand);
            }

            string path = arguments[0];
            Directory.SetCurrentDirectory(path);
            return new ImportStatus { Code = AbstractionsEnums.StatusCode.Success, Command = $@"SetCurrentDirectory('{path}')" };
        }

        /// <summary>
        /// Stores the domain in the shared context for later commands; the value is taken as given,
        /// including an empty string.
        /// </summary>
        protected static ImportStatus CmdSetDomain(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 1)
            {
                throw new ImportException("setdomain", context.CurrentCommand);
            }

            context.Domain = arguments[0];
            return new ImportStatus { Code = AbstractionsEnums.StatusCode.Success, Command = string.Format("SetDomain('{0}')", context.Domain) };
        }

        /// <summary>
        /// Stores the host name in the shared context for later commands; any arguments after the
        /// first are ignored.
        /// </summary>
        protected static ImportStatus CmdSetServer(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 1)
            {
                throw new ImportException("setserver", context.CurrentCommand);
            }

            context.Host = arguments[0];
            return new ImportStatus { Code = AbstractionsEnums.StatusCode.Success, Command = $"SetServer('{context.Host}')" };
        }
    }
}
