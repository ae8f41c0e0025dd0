/*
 * Runs import scripts against a security service and returns one ImportStatus for each command
 * that runs. Script text comes from a file or a list of lines. Parse turns it into commands, and
 * the private loop runs them in order against one shared IImportContext. That context holds the
 * connection, the current command text, the domain, the host and the look-in role. connect swaps a
 * new SecurityService into the context, and until a login succeeds, commands that need a
 * connection are skipped without a status. Handlers check their argument count, open security
 * objects in using blocks and report Success or NoError; the context is closed when the run ends.
 */
namespace Velletec.TSS.Client.Script
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    using Velletec.TSS.Client.Abstractions;
    using Velletec.TSS.Client.Entities;
    using Velletec.TSS.Client.Extensions;
    using AbstractionsEnums = Velletec.TSS.Client.Abstractions;

    using WindowsReadAttribute = Velletec.TSS.Client.Abstractions.ReadAttribute;
    using WindowsWriteAttribute = Velletec.TSS.Client.Abstractions.WriteAttribute;

    /// <summary>
    /// Handlers are stored in StringToCommand, keyed by lowercase command name. Each entry sets
    /// either Func for synchronous work or FuncAsync for asynchronous work, and the run loop calls
    /// Func when it is set and FuncAsync otherwise.
    /// </summary>
    internal class ImportEngine : ImportEngineBase, IStandardImportEngine
    {
        /// <summary>
        /// Words that browseobject accepts in its third argument as an option instead of a second
        /// object id. The argument is lowercased before the check, so 'Owner' also matches.
        /// </summary>
        private readonly string[] _browseObjectOptions = { "all", "owner", "expand", "imp", "script" };

        /// <summary>
        /// Creates the security service that connect installs into the context; the constructor
        /// rejects null.
        /// </summary>
        private readonly ISecurityServiceFactory _securityServiceFactory;

        /// <summary>
        /// Section and key written by CmdCloneObjectAsync with the source object as context; no
        /// other method here uses them.
        /// </summary>
        private const string SysSection = "%SYS%";

        private const string SysKeyClone = "Clone";

        public ImportEngine(ISecurityServiceFactory securityServiceFactory)
        {
            _securityServiceFactory = securityServiceFactory ?? throw new ArgumentNullException(nameof(securityServiceFactory));

            // Entries with IsConnectionRequired = false (connect, displaystatus,
            // setcurrentdirectory, setdomain, setserver) may run while the context is not
            // connected; the loop skips any command that requires a connection in that state.
            // writedata and writedataonce share one handler and differ only in preserveExisting,
            // which makes writedataonce leave an existing value in place. Transform is null for
            // connect, finddata and setlookin, and TransformWriteData for the two write commands.
            StringToCommand = new Dictionary<string, FuncAndTransform>()
                                  {
                                      {
                                          "activaterole",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdActivateRoleAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "addauthority",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdAddAuthorityAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "addcontainment",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdAddContainmentAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "browseobject",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdBrowseObjectAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "cloneobject",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdCloneObjectAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "compressserver",
                                          new FuncAndTransform()
                                              {
                                                  Func = CmdCompressServer,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "connect",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdConnectAsync,
                                                  Transform = null,
                                                  IsConnectionRequired = false
                                              }
                                      },
                                      {
                                          "createobject",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdCreateObjectAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "deletelog",
                                          new FuncAndTransform()
                                              {
                                                  Func = CmdDeleteLog,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "deleteobject",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdDeleteObjectAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "disconnect",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdDisconnectAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "displaystatus",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdDisplayStatusAsync,
                                                  Transform = TransformEmpty,
                                                  IsConnectionRequired = false
                                              }
                                      },
                                      {
                                          "enumlog",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdEnumLogAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "finddata",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdFindDataAsync,
                                                  Transform = null
                                              }
                                      },

                                      {
                                          "lockserver",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdLockServerAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "renameobject",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdRenameObjectAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "removeauthority",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdRemoveAuthorityAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "removecontainment",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdRemoveContainmentAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                      {
                                          "setcurrentdirectory",
                                          new FuncAndTransform()
                                              {
                                                  Func = CmdSetCurrentDirectory,
                                                  Transform = TransformEmpty,
                                                  IsConnectionRequired = false
                                              }
                                      },
                                      {
                                          "setdomain",
                                          new FuncAndTransform()
                                              {
                                                  Func = CmdSetDomain,
                                                  Transform = TransformEmpty,
                                                  IsConnectionRequired = false
                                              }
                                      },
                                      {
                                          "setlookin",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdSetLookInAsync,
                                                  Transform = null
                                              }
                                      },
                                      {
                                          "setserver",
                                          new FuncAndTransform()
                                              {
                                                  Func = CmdSetServer,
                                                  Transform = TransformEmpty,
                                                  IsConnectionRequired = false
                                              }
                                      },
                                      {
                                          "writedata",
                                          new FuncAndTransform
                                              {
                                                  FuncAsync = (context, arguments) => CmdWriteDataAsync(context, arguments, false),
                                                  Transform = TransformWriteData
                                              }
                                      },
                                      {
                                          "writedataonce",
                                          new FuncAndTransform
                                              {
                                                  FuncAsync = (context, arguments) => CmdWriteDataAsync(context, arguments, true),
                                                  Transform = TransformWriteData
                                              }
                                      },

                                      {
                                          "writelog",
                                          new FuncAndTransform()
                                              {
                                                  FuncAsync = CmdWriteLogAsync,
                                                  Transform = TransformEmpty
                                              }
                                      },
                                  };
        }

        public async Task<IEnumerable<ImportStatus>> ImportAsync(ISecurityService securityService, string path)
        {
            // Passes a null encoding, so the reader falls back to DefaultEncoding and Parse
            // receives null.
            return await this.ImportAsync(securityService, path, null);
        }

        public async Task<IEnumerable<ImportStatus>> ImportAsync(ISecurityService securityService, string path, Encoding encoding)
        {
            // basePath is handed to Parse along with the lines; '.' is used when FileInfo reports
            // no directory name.
            string basePath = new FileInfo(path).DirectoryName ?? ".";
            List<string> commands = new List<string>();

            // The third argument lets a byte order mark in the file override the given or default
            // encoding. When encoding is null, Encoding.GetEncoding(DefaultEncoding) is used for
            // reading, while Parse still receives the null.
            using (StreamReader reader = new StreamReader(path, encoding ?? Encoding.GetEncoding(DefaultEncoding), true))
            {
                string line;
                while ((line = await reader.ReadLineAsync()) != null) commands.Add(line);
            }

            return await this.ImportAsync(securityService, commands, basePath, encoding);
        }

        public async Task<IEnumerable<ImportStatus>> ImportAsync(
            ISecurityService securityService,
            IEnumerable<string> commands,
            string basePath = ".",
            Encoding encoding = null)
        {
            // The whole script is parsed before the first command runs.
            ImportCommands importCommands = this.Parse(commands, basePath, encoding);
            return await this.ImportAsync(securityService, importCommands);
        }

        protected async Task<IEnumerable<ImportStatus>> ImportAsync(ISecurityService securityService, ImportCommands importCommands)
        {
            // Each run gets its own context around the caller's service, so connection state,
            // look-in role and current command do not carry over between runs.
            ImportContext context = new ImportContext(securityService, null);
            return await this.ImportAsync(context, importCommands.Commands);
        }

        /// <summary>
        /// Executes commands strictly in list order and records one status for each command that
        /// runs. Commands skipped for lack of a connection leave no entry, so the result can be
        /// shorter than the list. Handler exceptions are turned into statuses here, so one failing
        /// command does not stop the ones after it.
        /// </summary>
        private async Task<IEnumerable<ImportStatus>> ImportAsync(IImportContext context, IList<ImportCommand> commands)
        {
            List<ImportStatus> result = new List<ImportStatus>();

            try
            {
                foreach (ImportCommand command in commands)
                {
                    // IsConnected is set by CmdConnectAsync only after ConnectAsync succeeds, so a
                    // failed connect keeps later connection-dependent commands skipped.
                    if (command.IsConnectionRequired && !context.IsConnected) continue;
                    // Set before the call because handlers put it into ImportException, and
                    // RetryCommand uses it to find the command to run again.
                    context.CurrentCommand = command.Command;

                    ImportStatus commandResult;
                    try
                    {
                        if (command.Func != null)
                            commandResult = command.Func(context, command.Arguments);
                        else commandResult = await command.FuncAsync(context, command.Arguments);

                        // Many handlers return a status without Command, so the raw script text
                        // fills it. Handlers that build their own display text, such as connect
                        // with its masked passwords, keep theirs.
                        if (string.IsNullOrEmpty(commandResult.Command))
                        {
                            commandResult.Command = command.Command;
                        }
                    }
                    catch (TssException tssException)
                    {
                        commandResult = new ImportStatus();
                        // A TssException whose inner exception message contains 'Read data failed'
                        // leads to a reconnect and retry. Any other TssException becomes a status
                        // carrying its Status.Code and message.
                        if (tssException.InnerException != null)
                        {
                            if (tssException.InnerException.Message.Contains("Read data failed"))
                            {
                                commandResult = RetryCommand(context, commands);
                            }
                            else
                            {
                                commandResult.Code = tssException.Status.Code;
                                commandResult.Command = command.Command;
                                commandResult.Description = tssException.Message;
                            }
                        }
                        else
                        {
                            commandResult.Code = tssException.Status.Code;
                            commandResult.Command = command.Command;
                            commandResult.Description = tssException.Message;
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions that are not TssException are reported with
                        // StatusCode.ScriptEx. This includes an IndexOutOfRangeException from a
                        // handler that reads its arguments by index.
                        commandResult = new ImportStatus
                        {
                                             Code = AbstractionsEnums.StatusCode.ScriptEx,
                                             Command = command.Command,
                                             Description = e.Message,
                                         };
                    }

                    result.Add(commandResult);
                    // Called for every status, whatever its code.
                    WriteReturnItemIfPresent(commandResult);
                }
            }
            finally
            {
                // Runs even when something throws outside the per-command catches. It sets the
                // process-wide current directory to context.WorkingDirectory and then closes the
                // context, whether or not the loop finished.
                Directory.SetCurrentDirectory(context.WorkingDirectory);
                await context.CloseAsync();
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the session by replaying the script's first connect and first activaterole
        /// commands, then runs the failed command once more. Handlers are found by delegate
        /// equality, which compares target and method, so a new method-group conversion of
        /// CmdConnectAsync matches a command built from that handler. Each step overwrites
        /// commandResult, so only the failed command's status survives. A connect that ends in
        /// LoginFailure does not throw, so the replay goes on to activaterole. Each
        /// Task.Run(...).Result blocks this thread until that step finishes.
        /// </summary>
        private ImportStatus RetryCommand(IImportContext context, IList<ImportCommand> commands)
        {
            ImportStatus commandResult = new ImportStatus();

            if (commands.Any(c => c.FuncAsync == this.CmdConnectAsync) && commands.Any(d => d.FuncAsync == this.CmdActivateRoleAsync))
            {
                try
                {
                    ImportCommand commandConnect = commands.First(c => c.FuncAsync == this.CmdConnectAsync);
                    ImportCommand commandActivateRole = commands.First(d => d.FuncAsync == this.CmdActivateRoleAsync);
                    // The failed command is the first one whose text equals CurrentCommand, so if
                    // a script has two identical lines, the earlier one is found.
                    ImportCommand failedCommand = commands.First(e => e.Command == context.CurrentCommand);

                    commandResult = Task.Run(() => commandConnect.FuncAsync(context, commandConnect.Arguments)).Result;
                    commandResult = Task.Run(() => commandActivateRole.FuncAsync(context, commandActivateRole.Arguments)).Result;
                    commandResult = failedCommand.Func != null
                        ? failedCommand.Func(context, failedCommand.Arguments)
                        : Task.Run(() => failedCommand.FuncAsync(context, failedCommand.Arguments)).Result;
                    // Code stays as the retried handler returned it; only Command and Description
                    // are replaced.
                    commandResult.Command = failedCommand.Command;
                    commandResult.Description = "Retry succeeded.";
                }
                catch (Exception e)
                {
                    // Any exception during the replay gives StatusCode.NoError with a warning
                    // description rather than an error code. Command is the current command text.
                    commandResult.Description = $"Warning: Import command failed, exception message: {e.Message}";
                    commandResult.Code = AbstractionsEnums.StatusCode.NoError;
                    commandResult.Command = context.CurrentCommand;
                }
            }
            else
            {
                // Without both a connect and an activaterole command in the script, nothing can
                // rebuild the session, so no retry is attempted and the same NoError warning shape
                // is returned.
                commandResult.Description = "Warning: Import command failed.";
                commandResult.Code = AbstractionsEnums.StatusCode.NoError;
                commandResult.Command = context.CurrentCommand;
            }

            return commandResult;
        }

        /// <summary>
        /// Needs one argument, the role name. A TssException from the service is caught here and
        /// turned into a status from its Status through Map, so this handler never reaches the
        /// retry path in the run loop. Map sets no Command, so on failure the loop fills in the raw
        /// script text.
        /// </summary>
        private async Task<ImportStatus> CmdActivateRoleAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 1)
            {
                throw new ImportException("activaterole", context.CurrentCommand);
            }

            string role = arguments[0];

            try
            {
                await context.SecurityService.ActivateRoleAsync(role);
                return new ImportStatus { Code = AbstractionsEnums.StatusCode.Success, Command = "ActivateRole(" + role + ")" };
            }
            catch (TssException tssException)
            {
                return this.Map(tssException.Status);
            }
        }

        /// <summary>
        /// Arguments are the owning object id, the other object's id and its type; the owner is
        /// always opened as SecurityObjectType.Subject. Both objects are opened for write and
        /// disposed at the end. A TssException becomes NoError carrying the exception's message. A
        /// false return from AddAuthorityAsync gives NoError without a description.
        /// </summary>
        private async Task<ImportStatus> CmdAddAuthorityAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 3)
            {
                throw new ImportException("addauthority", context.CurrentCommand);
            }

            string objId = arguments[0];
            string descId = arguments[1];
            SecurityObjectType descType = arguments[2].FromString();
            AbstractionsEnums.StatusCode code = AbstractionsEnums.StatusCode.NoError;

            try
            {
                using (ISecurityObject ancestor = await context.SecurityService.OpenObjectAsync(objId, SecurityObjectType.Subject, OpenAttribute.OpenForWrite))
                using (ISecurityObject descendant = await context.SecurityService.OpenObjectAsync(descId, descType, OpenAttribute.OpenForWrite))
                {
                    if (await ancestor.AddAuthorityAsync(descendant))
                    {
                        code = AbstractionsEnums.StatusCode.Success;
                    }
                }
            }
            catch (TssException ex)
            {
                return new ImportStatus { Code = AbstractionsEnums.StatusCode.NoError, Description = ex.Message };
            }

            return new ImportStatus { Code = code };
        }

        /// <summary>
        /// Arguments are parent id, parent type, child id and child type, each type parsed with
        /// FromString. Results follow CmdAddAuthorityAsync: a TssException becomes NoError with its
        /// message, and Success needs AddContainmentAsync to return true.
        /// </summary>
        private async Task<ImportStatus> CmdAddContainmentAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 4)
            {
                throw new ImportException("addcontainment", context.CurrentCommand);
            }

            AbstractionsEnums.StatusCode code = AbstractionsEnums.StatusCode.NoError;

            try
            {
                using (ISecurityObject parent = await context.SecurityService.OpenObjectAsync(arguments[0], arguments[1].FromString(), OpenAttribute.OpenForWrite))
                using (ISecurityObject child = await context.SecurityService.OpenObjectAsync(arguments[2], arguments[3].FromString(), OpenAttribute.OpenForWrite))
                {
                    if (await parent.AddContainmentAsync(child))
                    {
                        code = AbstractionsEnums.StatusCode.Success;
                    }
                }
            }
            catch (TssException ex)
            {
                return new ImportStatus { Code = AbstractionsEnums.StatusCode.NoError, Description = ex.Message };
            }

            return new ImportStatus { Code = code };
        }

        private async Task<ImportStatus> CmdBrowseObjectAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 2)
            {
                throw new ImportException("browseobject", context.CurrentCommand);
            }

            string objId = arguments[0];
            SecurityObjectType objSecurityType = arguments[1].FromString();
            string secondId = arguments.Length > 2 ? arguments[2] : "";
            // Without a fourth argument, the second object's type is SecurityObjectType.All.
            SecurityObjectType secondSecurityType = (arguments.Length > 3) ? arguments[3].FromString() : SecurityObjectType.All;
            // The third argument is either a second object id or an option word. With arguments
            // obj, Subject, owner, secondId is 'owner', which is an option, so enumAttributes
            // become Owner | Explicit and no second object is opened. With obj, Subject, user1,
            // Subject, all, secondId is 'user1', so the options come from the fifth argument
            // 'all'. With only two arguments the options string is empty and the default Inherited
            // | Explicit applies.
            string browseObjectOptions = _browseObjectOptions.Contains(secondId.ToLowerInvariant()) ? secondId : (arguments.Length > 4) ? arguments[4] : "";
            EnumAttribute enumAttributes = BrowseObjectOptionsToEnumAttribute(browseObjectOptions);

            StringBuilder output = new StringBuilder();
            // Lines are separated with CRLF on every platform.
            output.Append("\r\n// ------------------------------ Browse Object Result ------------------------------\r\n");

            using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objSecurityType, OpenAttribute.OpenForRead))
            {
                output.Append("\r\n// Create object\r\n");
                output.AppendFormat("CreateObject|{0}|{1}\r\n", objId, SecurityObjectTypeUtil.ToString(objSecurityType));

                // Containments are listed for every object type using the chosen enumAttributes.
                // An empty list prints no header.
                IObjectInfo[] conts = (await obj.GetContainmentsAsync("", SecurityObjectType.All, enumAttributes)).ToArray();

                if (conts.Length > 0)
                {
                    output.Append("\r\n// Containment\r\n");
                    foreach (IObjectInfo o in conts)
                    {
                        output.AppendFormat("AddContainment|{0}|{1}|{2}|{3}\r\n", objId, SecurityObjectTypeUtil.ToString(objSecurityType), o.Id, SecurityObjectTypeUtil.ToString(o.Type));
                    }

                }

                // Authorities are only queried for subjects, matching CmdAddAuthorityAsync, which
                // always opens the owning object as a subject.
                if (objSecurityType == SecurityObjectType.Subject)
                {
                    IObjectInfo[] auths = (await obj.GetAuthoritiesAsync("", SecurityObjectType.All, enumAttributes)).ToArray();

                    if (auths.Length > 0)
                    {
                        output.Append("\r\n// Authority\r\n");
                        foreach (IObjectInfo o in auths)
                        {
                            output.AppendFormat("AddAuthority|{0}|{1}|{2}\r\n", objId, o.Id, SecurityObjectTypeUtil.ToString(o.Type));
                        }
                    }
                }

                // The data block needs a real second object, so an empty id, '*' and option words
                // skip it. ExpandDataItem rewrites items in section 'files' before they are
                // printed.
                if ((secondId != "") && (secondId != "*") && !_browseObjectOptions.Contains(secondId.ToLowerInvariant()))
                {
                    using (ISecurityObject secondObj = await context.SecurityService.OpenObjectAsync(secondId, secondSecurityType, OpenAttribute.OpenForRead))
                    {
                        IDataItem[] datas = (await obj.GetDataItemsAsync("", "", secondObj)).Select(this.ExpandDataItem).ToArray();

                        if (datas.Length > 0)
                        {
                            output.AppendFormat("\r\n// Data for {0}\r\n", secondId);
                            foreach (IDataItem d in datas)
                            {
                                output.AppendFormat("WriteData|{0}|{1}|{2}|{3}|{4}|{5}|{6}\r\n", objId, SecurityObjectTypeUtil.ToString(objSecurityType), secondObj.Id, SecurityObjectTypeUtil.ToString(secondObj.Type), d.Section, d.Key, d.Value);
                            }
                        }
                    }
                }

                // Public items print with '*' as context id and type, the marker that
                // CmdWriteDataAsync writes with WindowsWriteAttribute.Public.
                IDataItem[] publics = (await obj.GetDataItemsAsync("", "", WindowsReadAttribute.Public)).Select(this.ExpandDataItem).ToArray();

                if (publics.Length > 0)
                {
                    output.Append("\r\n// Public data\r\n");
                    foreach (IDataItem d in publics)
                    {
                        output.AppendFormat("WriteData|{0}|{1}|*|*|{2}|{3}|{4}\r\n", objId, SecurityObjectTypeUtil.ToString(objSecurityType), d.Section, d.Key, d.Value);
                    }

                }
                // Global items print with '@Global' as context id, which CmdWriteDataAsync maps to
                // WindowsWriteAttribute.Global.
                IDataItem[] globals = (await obj.GetDataItemsAsync("", "", WindowsReadAttribute.Global)).Select(this.ExpandDataItem).ToArray();

                if (globals.Length > 0)
                {
                    output.Append("\r\n// Global data\r\n");
                    foreach (IDataItem d in globals)
                    {
                        output.AppendFormat("WriteData|{0}|{1}|@Global|*|{2}|{3}|{4}\r\n", objId, SecurityObjectTypeUtil.ToString(objSecurityType), d.Section, d.Key, d.Value);
                    }
                }
            }

            // The Command text has fixed empty placeholders after the id, whatever the other
            // arguments were.
            return new ImportStatus { Code = AbstractionsEnums.StatusCode.Success, Command = "Browse(" + objId + ", \'\', \'\')", Output = output.ToString() };
        }

        /// <summary>
        /// Maps an option word to enumeration flags, ignoring case. Unknown words, 'imp', 'script'
        /// and the empty string all fall to the default Inherited | Explicit.
        /// </summary>
        private EnumAttribute BrowseObjectOptionsToEnumAttribute(string options)
        {
            switch (options.ToLowerInvariant())
            {
                case "all":
                    return EnumAttribute.Inherited |
                        EnumAttribute.InObject |
                        EnumAttribute.Explicit;
                case "owner":
                    return EnumAttribute.Owner |
                        EnumAttribute.Explicit;
                case "expand":
                    return EnumAttribute.Inherited |
                        EnumAttribute.Hierarchy;
                default:
                    return EnumAttribute.Inherited | EnumAttribute.Explicit;
            }
        }

        /// <summary>
        /// Arguments are source id, type and new id. The source is opened with OpenForReadAuth |
        /// OpenForWriteLocked, and a new object of the same type is created. The only further step
        /// is a write to section SysSection, key SysKeyClone, with an empty value and the source as
        /// context object; Success depends on that write returning true. Open or create failures
        /// are not caught here and reach the run loop.
        /// </summary>
        private async Task<ImportStatus> CmdCloneObjectAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 3)
            {
                throw new ImportException("cloneobject", context.CurrentCommand);
            }

            string objId = arguments[0];
            SecurityObjectType objSecurityType = arguments[1].FromString();
            string newObjId = arguments[2];

            AbstractionsEnums.StatusCode code = AbstractionsEnums.StatusCode.NoError;

            using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objSecurityType, OpenAttribute.OpenForReadAuth | OpenAttribute.OpenForWriteLocked ))
            using (ISecurityObject newObj = await context.SecurityService.CreateObjectAsync(newObjId, objSecurityType))
            {
                if (await newObj.WriteAsync(SysSection, SysKeyClone, "", obj))
                {
                    code = AbstractionsEnums.StatusCode.Success;
                }
            }

            return new ImportStatus { Code = code };
        }

        /// <summary>
        /// Always throws a TssException, which the run loop reports as this command's status.
        /// </summary>
        private static ImportStatus CmdCompressServer(IImportContext context, string[] arguments)
        {
            throw new TssException("Compress not supported");
        }

        /// <summary>
        /// Closes the context, builds a new service for the host and port parsed from context.Host,
        /// and logs in. Any exception along the way, of any type, is reported as LoginFailure. The
        /// returned Command masks passwords as '****'.
        /// </summary>
        private async Task<ImportStatus> CmdConnectAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 2)
            {
                throw new TssException("Invalid connect command");
            }

            // Split with a count of 2 on the first '@': 'a@b@c' gives user 'a' and domain 'b@c'.
            string[] userAndDomain = arguments[0].Split(new[] { '@' }, 2);
            // A domain given here replaces context.Domain for the rest of the run; without '@' the
            // earlier domain stays.
            if (userAndDomain.Length > 1) context.Domain = userAndDomain[1];
            string user = userAndDomain[0];
            string password = arguments[1];
            string commandPassword = "'****'";
            // With a third argument, the password sent is the second and third arguments joined by
            // a tab, and the command text shows two masked values.
            if (arguments.Length > 2)
            {
                password = string.Format("{0}\t{1}", password, arguments[2]);
                commandPassword = "'****', '****'";
            }

            // CloseAsync runs before anything else is tried, so it happens even when the new login
            // fails.
            await context.CloseAsync();
            AbstractionsEnums.StatusCode code;
            string command;
            try
            {
                // context.Host may carry a port. A value ending in ']:9000' contains ']:', so the
                // last ':'-separated part gives port 9000 and host keeps everything up to and
                // including ']'. 'srv:9000' splits into exactly two parts, giving port 9000 and
                // host 'srv'. Any other form, such as plain 'srv', keeps the current service's
                // Port. A non-numeric port makes Convert.ToInt32 throw, which ends as
                // LoginFailure.
                int port = context.SecurityService.Port;
                string host = context.Host;
                if (context.Host.Contains("]:"))
                {
                    var ipv6Parts = context.Host.Split(new[] { ':' });
                    port = Convert.ToInt32(ipv6Parts[ipv6Parts.Length - 1]);
                    host = context.Host.Substring(0, context.Host.LastIndexOf("]", StringComparison.Ordinal) + 1);
                }
                else if (context.Host.Split(new[] { ':' }).Length == 2)
                {
                    port = Convert.ToInt32(context.Host.Split(new[] { ':' })[1]);
                    host = context.Host.Substring(0, context.Host.LastIndexOf(":", StringComparison.Ordinal));
                }

                // CloseSecurityService is set before ConnectAsync, so it is true even when the
                // login then fails.
                context.SecurityService = new SecurityServiceEx(_securityServiceFactory.CreateSecurityService(host, port, context.Domain), null);
                context.CloseSecurityService = true;
                await context.SecurityService.ConnectAsync(user, password);
                // IsConnected is set only after ConnectAsync returns, and that is what lets
                // connection-dependent commands run.
                context.IsConnected = true;
                code = AbstractionsEnums.StatusCode.Success;

            }
            catch (Exception)
            {
                code = AbstractionsEnums.StatusCode.LoginFailure;
            }

            // The command text shows whatever context.Domain holds, including a domain set earlier
            // in the run.
            command = string.IsNullOrEmpty(context.Domain) ?
                string.Format("Connect('{0}', {1})", user, commandPassword) :
                string.Format("Connect('{0}@{1}', {2})", user, context.Domain, commandPassword);

            return new ImportStatus { Code = code, Command = command };
        }

        /// <summary>
        /// Creates an object only if opening it for read fails with TssOpenException; an existing
        /// object gives NoError and is left untouched. For new subjects, arguments three to five
        /// are written as public values in section 'Object' under keys Create, DeleteLog and
        /// ReadLog. Skip(n).FirstOrDefault() yields null past the end, so missing arguments become
        /// empty strings. Other TssException types from the open are not caught here.
        /// </summary>
        private async Task<ImportStatus> CmdCreateObjectAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 2)
            {
                throw new ImportException("createobject", context.CurrentCommand);
            }

            string objId = arguments[0];
            SecurityObjectType objectType = arguments[1].FromString();

            try
            {
                using (await context.SecurityService.OpenObjectAsync(objId, objectType, OpenAttribute.OpenForRead))
                {
                    return new ImportStatus { Code = AbstractionsEnums.StatusCode.NoError };
                }
            }
            catch (TssOpenException)
            {
                using (ISecurityObject obj = await context.SecurityService.CreateObjectAsync(objId, objectType))
                {
                    if (objectType == SecurityObjectType.Subject)
                    {
                        await obj.WriteAsync("Object", "Create", arguments.Skip(2).FirstOrDefault() ?? string.Empty, WindowsWriteAttribute.Public);
                        await obj.WriteAsync("Object", "DeleteLog", arguments.Skip(3).FirstOrDefault() ?? string.Empty, WindowsWriteAttribute.Public);
                        await obj.WriteAsync("Object", "ReadLog", arguments.Skip(4).FirstOrDefault() ?? string.Empty, WindowsWriteAttribute.Public);
                    }

                    return new ImportStatus { Code = AbstractionsEnums.StatusCode.Success };
                }
            }
        }

        /// <summary>
        /// Always throws a TssException, which the run loop reports as this command's status.
        /// </summary>
        private ImportStatus CmdDeleteLog(IImportContext context, string[] arguments)
        {
            throw new TssException("Delete log not supported");
        }

        /// <summary>
        /// Arguments are id and type. Success only when DeleteObjectAsync returns true, otherwise
        /// NoError. Service exceptions are not caught here and reach the run loop.
        /// </summary>
        private async Task<ImportStatus> CmdDeleteObjectAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 2)
            {
                throw new ImportException("deleteobject", context.CurrentCommand);
            }

            var objId = arguments[0];
            var objectType = arguments[1].FromString();

            AbstractionsEnums.StatusCode code = AbstractionsEnums.StatusCode.NoError;

            if (await context.SecurityService.DeleteObjectAsync(objId, objectType, DeleteAttribute.Delete))
            {
                code = AbstractionsEnums.StatusCode.Success;
            }

            return new ImportStatus { Code = code };
        }

        /// <summary>
        /// Takes no arguments; closes the context and reports Success with a fixed Command text.
        /// </summary>
        protected async Task<ImportStatus> CmdDisconnectAsync(IImportContext context, string[] arguments)
        {
            await context.CloseAsync();
            return new ImportStatus { Code = AbstractionsEnums.StatusCode.Success, Command = "Disconnect()" };
        }

        /// <summary>
        /// Allowed without a connection, so SecurityService may be null; then it outputs 'Status(0,
        /// 0, '')' without calling the service. Otherwise the first number is 1, followed by the
        /// service's status code and description. Code is Unknown in both cases, so the service's
        /// status appears only in Output.
        /// </summary>
        private async Task<ImportStatus> CmdDisplayStatusAsync(IImportContext context, string[] arguments)
        {
            if (context.SecurityService == null)
            {
                return new ImportStatus
                {
                    Code = AbstractionsEnums.StatusCode.Unknown,
                    Output = "Status(0, 0, '')"
                };
            }

            Status status = await context.SecurityService.GetStatusAsync();
            return new ImportStatus
            {
                Code = AbstractionsEnums.StatusCode.Unknown,
                Output = $"Status(1, {status.Code}, '{status.Description}')"
            };
        }

        /// <summary>
        /// Arguments are a date passed to GetLogItemsAsync, an output path, an optional delimiter
        /// (default ',') and an optional mode, 'a' to append or 'w' to overwrite (default 'w'); any
        /// other mode is rejected. Each log item becomes one line of six fields in the order user,
        /// role, workstation, time, text, type, joined by the delimiter and written with
        /// Encoding.Default. A relative path depends on the process current directory.
        /// </summary>
        private async Task<ImportStatus> CmdEnumLogAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 2)
            {
                throw new ImportException("enumlog", context.CurrentCommand);
            }

            var date = arguments[0];
            var path = arguments[1];
            var delimiter = arguments.Length > 2 ? arguments[2] : ",";
            var fileMode = arguments.Length > 3 ? arguments[3] : "w";

            if (fileMode != "a" && fileMode != "w")
            {
                throw new ImportException("enumlog", context.CurrentCommand);
            }

            using (StreamWriter output = new StreamWriter(File.Open(path, fileMode == "a" ? FileMode.Append : FileMode.Create), Encoding.Default))
            {
                foreach (ILogItem item in await context.SecurityService.GetLogItemsAsync(date))
                {
                    string line = string.Join(delimiter,
                        item.User,
                        item.Role,
                        item.Workstation,
                        item.Time,
                        item.Text,
                        item.Type.ToString());

                    output.WriteLine("{0}", line);
                }
            }

            return new ImportStatus { Code = AbstractionsEnums.StatusCode.Success, Command = $"EnumLog('{date}', {path})" };
        }

        /// <summary>
        /// Searches data on every object returned as an authority of the look-in role, or of the
        /// service's own Role when no look-in role is set. Arguments are the object id passed to
        /// GetAuthoritiesAsync, an optional type (empty or missing means 'All'), and optional
        /// section, key and value filters, each empty when missing. Objects whose open raises
        /// TssOpenException are skipped without output. Matches are written as public WriteData
        /// lines in the same shape browseobject uses.
        /// </summary>
        private async Task<ImportStatus> CmdFindDataAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 1)
            {
                throw new ImportException("finddata", context.CurrentCommand);
            }

            StringBuilder output = new StringBuilder();
            output.Append("\r\n// ------------------------------ Find Object Data Result ------------------------------\r\n");
            string objId = arguments[0];
            SecurityObjectType objSecurityType = (arguments.Length < 2 || string.IsNullOrEmpty(arguments[1])) ? "All".FromString() : arguments[1].FromString();
            DataItem filter = new DataItem(arguments.Length > 2 ? arguments[2] : "", arguments.Length > 3 ? arguments[3] : "", arguments.Length > 4 ? arguments[4] : "");
            IEnumerable<IObjectInfo> auths = (await (context.LookInRole ?? context.SecurityService.Role).GetAuthoritiesAsync(objId, objSecurityType, EnumAttribute.Inherited | EnumAttribute.InObject | EnumAttribute.Hierarchy));

            foreach (var auth in auths)
            {
                try
                {
                    using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(auth.Id, auth.Type, OpenAttribute.OpenForRead))
                    {
                        this.CmdFindDataOnObject(obj, filter, output);
                    }
                }
                catch (TssOpenException)
                {
                }
            }

            // Command is a fixed status-like text rather than the script command.
            return new ImportStatus { Code = AbstractionsEnums.StatusCode.Success, Command = "Status(1, -1, 'OK')", Output = output.ToString() };
        }

        /// <summary>
        /// Reads public items synchronously through .Result and keeps those that pass the filter.
        /// An empty filter field matches anything. Section and key must match exactly, case
        /// included, while the value only needs to start with the filter text, ignoring case. For
        /// example, value filter 'abc' keeps 'ABCdef' and drops 'xabc'. Filtering runs on the raw
        /// item, so for section 'files' the key filter sees the stored key, not the one
        /// ExpandDataItem prints.
        /// </summary>
        private void CmdFindDataOnObject(ISecurityObject obj, IDataItem filter, StringBuilder output)
        {
            foreach (var d in obj.GetDataItemsAsync("", "", WindowsReadAttribute.Public).Result)
            {
                if ((filter.Section != "") && (filter.Section != d.Section))
                    continue;
                if ((filter.Key != "") && (filter.Key != d.Key))
                    continue;
                if ((filter.Value != "") && (!d.Value.StartsWith(filter.Value, StringComparison.InvariantCultureIgnoreCase)))
                    continue;

                IDataItem expanded = this.ExpandDataItem(d);
                output.AppendFormat("WriteData|{0}|{1}|*|*|{2}|{3}|{4}\r\n", obj.Id, SecurityObjectTypeUtil.ToString(obj.Type), expanded.Section, expanded.Key, expanded.Value);
            }
        }

        /// <summary>
        /// Takes the same arguments as addauthority, with the owner opened as a subject, but has no
        /// catch. A TssException reaches the run loop, which reports the exception's own code
        /// instead of NoError.
        /// </summary>
        private async Task<ImportStatus> CmdRemoveAuthorityAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 3)
            {
                throw new ImportException("removeauthority", context.CurrentCommand);
            }

            AbstractionsEnums.StatusCode code = AbstractionsEnums.StatusCode.NoError;

            using (ISecurityObject ancestor = await context.SecurityService.OpenObjectAsync(arguments[0], SecurityObjectType.Subject, OpenAttribute.OpenForWrite))
            using (ISecurityObject descendant = await context.SecurityService.OpenObjectAsync(arguments[1], arguments[2].FromString(), OpenAttribute.OpenForWrite))
            {
                if (await ancestor.RemoveAuthorityAsync(descendant))
                {
                    code = AbstractionsEnums.StatusCode.Success;
                }
            }

            return new ImportStatus { Code = code };
        }

        /// <summary>
        /// Takes the same four arguments as addcontainment. As in removeauthority, service
        /// exceptions are left to the run loop.
        /// </summary>
        private async Task<ImportStatus> CmdRemoveContainmentAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 4)
            {
                throw new ImportException("removecontainment", context.CurrentCommand);
            }

            AbstractionsEnums.StatusCode code = AbstractionsEnums.StatusCode.NoError;

            using (ISecurityObject parent = await context.SecurityService.OpenObjectAsync(arguments[0], arguments[1].FromString(), OpenAttribute.OpenForWrite))
            using (ISecurityObject unit = await context.SecurityService.OpenObjectAsync(arguments[2], arguments[3].FromString(), OpenAttribute.OpenForWrite))
            {
                if (await parent.RemoveContainmentAsync(unit))
                {
                    code = AbstractionsEnums.StatusCode.Success;
                }
            }

            return new ImportStatus { Code = code };
        }

        /// <summary>
        /// Argument '1' locks and '0' unlocks; anything else, or no argument, is rejected with
        /// ImportException. The result is the service's status after the call, not a fixed Success.
        /// </summary>
        private async Task<ImportStatus> CmdLockServerAsync(IImportContext context, string[] arguments)
        {
            if ((arguments.Length < 1) || ((arguments[0] != "0") && (arguments[0] != "1")))
            {
                throw new ImportException("lockserver", context.CurrentCommand);
            }

            if (arguments[0] == "1")
            {
                await context.SecurityService.LockServerAsync();
            }
            else
            {
                await context.SecurityService.UnlockServerAsync();
            }

            return await this.GetStatusAsync(context.SecurityService);
        }

        /// <summary>
        /// Renames by creating a new object, moving every link and data item onto it, then deleting
        /// the old one. Arguments are old id, type and new id; equal ids skip the work and only
        /// report the service status. The old object is opened for read with a write lock while
        /// links and data are copied.
        /// </summary>
        private async Task<ImportStatus> CmdRenameObjectAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 3)
            {
                throw new ImportException("renameobject", context.CurrentCommand);
            }

            string objId = arguments[0];
            SecurityObjectType objType = arguments[1].FromString();
            string newObjId = arguments[2];

            if (objId == newObjId)
            {
                return await this.GetStatusAsync(context.SecurityService);
            }
            using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objType, OpenAttribute.OpenForRead | OpenAttribute.OpenForWriteLocked))
            using (ISecurityObject newObj = await context.SecurityService.CreateObjectAsync(newObjId, objType))
            {
                // Inherited containments are copied into the new object. Each Owner containment is
                // opened and gets the new object added and the old one removed.
                foreach (var containment in await obj.GetContainmentsAsync("", SecurityObjectType.All, EnumAttribute.Inherited))
                    await AddContainmentAsync(context.SecurityService, newObj, containment); // Copy contents

                foreach (var containment in await obj.GetContainmentsAsync("", SecurityObjectType.All, EnumAttribute.Owner))
                    await ReplaceContainmentAsync(context.SecurityService, containment, obj, newObj); // Replace in parent

                // Authorities follow the same pattern: Inherited ones are added to the new object,
                // and each Owner one gets the new object in place of the old.
                foreach (var authority in await obj.GetAuthoritiesAsync("", SecurityObjectType.All, EnumAttribute.Inherited))
                    await AddAuthorityAsync(context.SecurityService, newObj, authority); // Copy authority

                foreach (var authority in await obj.GetAuthoritiesAsync("", SecurityObjectType.All, EnumAttribute.Owner))
                    await ReplaceAuthorityAsync(context.SecurityService, authority, obj, newObj); // Replace in authority

                // Five data groups are copied, each read with one flag and written back with the
                // matching write flag, so values keep their scope. Items keyed DUID are left out
                // by CopyDataAsync.
                var dataGroups = new[]
                                    {
                                        new {ReadFlag = WindowsReadAttribute.Global, WriteFlag = WindowsWriteAttribute.Global},
                                        new {ReadFlag = WindowsReadAttribute.Private, WriteFlag = WindowsWriteAttribute.Private},
                                        new {ReadFlag = WindowsReadAttribute.Public, WriteFlag = WindowsWriteAttribute.Public},
                                        new {ReadFlag = WindowsReadAttribute.UserValues, WriteFlag = WindowsWriteAttribute.UserValues},
                                        new {ReadFlag = WindowsReadAttribute.UiProps, WriteFlag = WindowsWriteAttribute.UiProps},
                                    };

                foreach (var dataGroup in dataGroups)
                    await CopyDataAsync(obj, newObj, dataGroup.ReadFlag, dataGroup.WriteFlag);

                // Deletion comes last, after every link and data group has been moved, so an
                // exception before this point leaves both objects present.
                await context.SecurityService.DeleteObjectAsync(objId, objType, DeleteAttribute.Delete);
                return await this.GetStatusAsync(context.SecurityService);
            }
        }

        /// <summary>
        /// Sets the role that finddata searches. The previous look-in role is disposed and cleared
        /// first. If opening the new subject then fails with TssOpenException, the context has none
        /// and finddata falls back to the service's Role; that case reports NoError.
        /// </summary>
        private async Task<ImportStatus> CmdSetLookInAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 1)
            {
                throw new ImportException("setlookin", context.CurrentCommand);
            }

            string objId = arguments[0];

            if (context.LookInRole != null)
            {
                context.LookInRole.Dispose();
                context.LookInRole = null;
            }

            AbstractionsEnums.StatusCode code = AbstractionsEnums.StatusCode.Success;
            try
            {
                context.LookInRole = await context.SecurityService.OpenObjectAsync(objId, SecurityObjectType.Subject, OpenAttribute.OpenForRead);
            }
            catch (TssOpenException)
            {
                code = AbstractionsEnums.StatusCode.NoError;
            }

            return new ImportStatus { Code = code, Command = $"SetLookIn('{objId}')" };
        }

        private async Task<ImportStatus> CmdWriteDataAsync(IImportContext context, string[] arguments, bool preserveExisting)
        {
            string objId = arguments[0];
            SecurityObjectType objType = arguments[1].FromString();
            string contextId = arguments[2];
            string contextType = arguments[3];
            string section = arguments[4];
            string key = arguments[5];
            string value = arguments[6];

            // Object ids longer than 32 characters are rejected before anything is opened.
            if (objId.Length > 32)
            {
                throw new ImportException("writedata - length of object id can not be > 32", context.CurrentCommand);
            }

            bool dataWritten;
            try
            {
                switch (contextId)
                {
                    case "*":
                        using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objType, OpenAttribute.OpenForWrite))
                        {
                            dataWritten = await this.WriteDataAsync(obj, section, key, value, WindowsWriteAttribute.Public, preserveExisting);
                        }

                        break;
                    // The @Role, @Workstation and @User cases open the object with
                    // OpenForReadWrite, unlike '*' and '@All', which use OpenForWrite.
                    case "@Role":
                        using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objType, OpenAttribute.OpenForReadWrite))
                        {
                            dataWritten = await this.WriteDataAsync(obj, section, key, value, WindowsWriteAttribute.Role, preserveExisting);
                        }
                        break;
                    case "@Workstation":
                        using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objType, OpenAttribute.OpenForReadWrite))
                        {
                            dataWritten = await this.WriteDataAsync(obj, section, key, value, WindowsWriteAttribute.Workstation, preserveExisting);
                        }
                        break;
                    case "@User":
                        using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objType, OpenAttribute.OpenForReadWrite))
                        {
                            dataWritten = await this.WriteDataAsync(obj, section, key, value, WindowsWriteAttribute.User, preserveExisting);
                        }

                        break;
                    case "@Global":
                        // @Global first tries OpenForReadWrite. If that throws any TssException,
                        // it opens again with OpenForReadAuth; a second failure goes to the outer
                        // catch.
                        try
                        {
                            using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objType, OpenAttribute.OpenForReadWrite))
                            {
                                dataWritten = await this.WriteDataAsync(obj, section, key, value, WindowsWriteAttribute.Global, preserveExisting);
                            }
                        }
                        catch (TssException)
                        {
                            using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objType, OpenAttribute.OpenForReadAuth))
                            {
                                dataWritten = await this.WriteDataAsync(obj, section, key, value, WindowsWriteAttribute.Global, preserveExisting);
                            }
                        }

                        break;
                    case "@All":
                        using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objType, OpenAttribute.OpenForWrite))
                        {
                            dataWritten = await this.WriteDataAsync(obj, section, key, value, WindowsWriteAttribute.All, preserveExisting);
                        }

                        break;
                    // contextId names a second object of contextType, opened with OpenForReadAuth,
                    // and the value is written relative to it through the static WriteDataAsync
                    // overload.
                    default:
                        SecurityObjectType contextSecurityType = contextType.FromString();
                        using (ISecurityObject obj = await context.SecurityService.OpenObjectAsync(objId, objType, OpenAttribute.OpenForWrite))
                        using (ISecurityObject contextObj = await context.SecurityService.OpenObjectAsync(contextId, contextSecurityType, OpenAttribute.OpenForReadAuth))
                        {
                            dataWritten = await WriteDataAsync(obj, section, key, value, contextObj, preserveExisting);
                        }

                        break;
                }
            }
            catch (TssException ex)
            {
                // A TssException anywhere above gives NoError with the message, so the service's
                // code does not surface. A false return from the write gives NoError without a
                // description.
                return new ImportStatus { Code = AbstractionsEnums.StatusCode.NoError, Description = ex.Message };
            }

            return new ImportStatus { Code = dataWritten ? AbstractionsEnums.StatusCode.Success : AbstractionsEnums.StatusCode.NoError };
        }

        /// <summary>
        /// Arguments are the text and a numeric type. A type that does not parse as int becomes 0,
        /// so 'x' logs with type 0.
        /// </summary>
        private static async Task<ImportStatus> CmdWriteLogAsync(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 2)
            {
                throw new ImportException("writelog", context.CurrentCommand);
            }

            string text = arguments[0];
            int type = 0;
            type = int.TryParse(arguments[1], out type) ? type : 0;

            await context.SecurityService.WriteLogAsync(text, type);

            return new ImportStatus { Code = AbstractionsEnums.StatusCode.Success, Command = $"WriteLog('{text}', {type})" };
        }

        /// <summary>
        /// With preserveExisting false this is a plain write. With it true, the current value is
        /// read first, using read flags derived from writeAttribute and null as the default. Any
        /// existing value, even an empty one, blocks the write, and the result says whether it
        /// already equals the new value. For example, existing '1' and new '1' gives true
        /// (Success), while existing '1' and new '2' gives false (NoError) and leaves '1' in place.
        /// </summary>
        private async Task<bool> WriteDataAsync(ISecurityObject obj, string section, string key, string value, WindowsWriteAttribute writeAttribute, bool preserveExisting)
        {
            if (preserveExisting)
            {
                string existingValue = await obj.ReadAsync(section, key, null, GetCorrespondingReadFlags(writeAttribute));
                if (existingValue != null)
                {
                    return value == existingValue;
                }
            }

            return await obj.WriteAsync(section, key, value, writeAttribute);
        }

        /// <summary>
        /// Translates only Global, Private, Public, UiProps and UserValues to read flags. Any other
        /// write bits add nothing, so a write attribute with none of these five reads with
        /// WindowsReadAttribute.None.
        /// </summary>
        private static WindowsReadAttribute GetCorrespondingReadFlags(WindowsWriteAttribute writeFlags)
        {
            WindowsReadAttribute readFlags = WindowsReadAttribute.None;

            if (writeFlags.HasFlag(WindowsWriteAttribute.Global)) readFlags |= WindowsReadAttribute.Global;
            if (writeFlags.HasFlag(WindowsWriteAttribute.Private)) readFlags |= WindowsReadAttribute.Private;
            if (writeFlags.HasFlag(WindowsWriteAttribute.Public)) readFlags |= WindowsReadAttribute.Public;
            if (writeFlags.HasFlag(WindowsWriteAttribute.UiProps)) readFlags |= WindowsReadAttribute.UiProps;
            if (writeFlags.HasFlag(WindowsWriteAttribute.UserValues)) readFlags |= WindowsReadAttribute.UserValues;

            return readFlags;
        }

        /// <summary>
        /// Applies the same preserve logic to a write relative to a context object. Here the read
        /// default is empty and IsNullOrEmpty decides, so an existing empty value counts as absent
        /// and is overwritten.
        /// </summary>
        private static async Task<bool> WriteDataAsync(ISecurityObject obj, string section, string key, string value, ISecurityObject contextObj, bool preserveExisting)
        {
            if (preserveExisting)
            {
                string existingValue = await obj.ReadAsync(section, key, "", contextObj);
                if (!string.IsNullOrEmpty(existingValue))
                {
                    return existingValue == value;
                }
            }

            return await obj.WriteAsync(section, key, value, contextObj);
        }

        /// <summary>
        /// Used by rename: opens the authority target with OpenForWriteAuth and adds it to the new
        /// object. The boolean result of AddAuthorityAsync is discarded.
        /// </summary>
        private static async Task AddAuthorityAsync(ISecurityService securityService, ISecurityObject newObj, IObjectInfo descendent)
        {
            using (ISecurityObject descObj = await securityService.OpenObjectAsync(descendent.Id, descendent.Type, OpenAttribute.OpenForWriteAuth))
            {
                await newObj.AddAuthorityAsync(descObj);
            }
        }

        /// <summary>
        /// Adds the new object before removing the old, so if the removal throws, the ancestor
        /// holds both rather than neither.
        /// </summary>
        private static async Task ReplaceAuthorityAsync(ISecurityService securityService, IObjectInfo ancestor, ISecurityObject oldObj, ISecurityObject newObj)
        {
            using (ISecurityObject obj = await securityService.OpenObjectAsync(ancestor.Id, ancestor.Type, OpenAttribute.OpenForWrite))
            {
                await obj.AddAuthorityAsync(newObj);
                await obj.RemoveAuthorityAsync(oldObj);
            }
        }

        /// <summary>
        /// The containment counterpart of AddAuthorityAsync; it also discards the boolean result.
        /// </summary>
        private static async Task AddContainmentAsync(ISecurityService securityService, ISecurityObject newObj, IObjectInfo descendent)
        {
            using (ISecurityObject descObj = await securityService.OpenObjectAsync(descendent.Id, descendent.Type, OpenAttribute.OpenForWriteAuth))
            {
                await newObj.AddContainmentAsync(descObj);
            }
        }

        /// <summary>
        /// Uses the same add-then-remove order as ReplaceAuthorityAsync.
        /// </summary>
        private static async Task ReplaceContainmentAsync(ISecurityService securityService, IObjectInfo ancestor, ISecurityObject oldObj, ISecurityObject newObj)
        {
            using (ISecurityObject obj = await securityService.OpenObjectAsync(ancestor.Id, ancestor.Type, OpenAttribute.OpenForWrite))
            {
                await obj.AddContainmentAsync(newObj);
                await obj.RemoveContainmentAsync(oldObj);
            }
        }

        /// <summary>
        /// Copies every item readable with readFlag into newObj with writeFlag, keeping section,
        /// key and value. Items whose key is exactly DUID, matched case-sensitively, are skipped.
        /// </summary>
        private static async Task CopyDataAsync(ISecurityObject obj, ISecurityObject newObj, WindowsReadAttribute readFlag, WindowsWriteAttribute writeFlag)
        {
            IEnumerable<IDataItem> items = await obj.GetDataItemsAsync(string.Empty, string.Empty, readFlag);
            foreach (IDataItem di in items)
            {
                if (di.Key != "DUID")
                {
                    await newObj.WriteAsync(di.Section, di.Key, di.Value, writeFlag);
                }
            }
        }

        /// <summary>
        /// Maps the result of the service's GetStatusAsync, so handlers that return this report
        /// whatever the service reports after their calls.
        /// </summary>
        private async Task<ImportStatus> GetStatusAsync(ISecurityService securityService)
        {
            Status status = await securityService.GetStatusAsync();
            return this.Map(status);
        }

        /// <summary>
        /// Copies code and description only; Command stays empty for the run loop to fill.
        /// </summary>
        private ImportStatus Map(Status status)
        {
            return new ImportStatus { Code = status.Code, Description = status.Description };
        }

        /// <summary>
        /// Applies only to section 'files', compared ignoring case. When the value contains ';ln=',
        /// the text after it becomes the key and the text before it the value, and the stored key
        /// is dropped; +4 skips the four characters of ';ln='. For example, value 'a.txt;ln=b'
        /// becomes key 'b' and value 'a.txt'. Other items are returned unchanged.
        /// </summary>
        private IDataItem ExpandDataItem(IDataItem dataItem)
        {
            if (dataItem.Section.Equals("files", StringComparison.InvariantCultureIgnoreCase))
            {
                var lnPos = dataItem.Value.IndexOf(@";ln=", StringComparison.InvariantCulture);
                if (lnPos != -1)
                {
                    return dataItem.BuildUpon().Key(dataItem.Value.Substring(lnPos + 4)).Value(dataItem.Value.Substring(0, lnPos)).Build();
                }
            }

            return dataItem;
        }
    }
}
