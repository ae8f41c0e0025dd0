/*
 * Imports .imp scripts straight into a TSS database instead of through the TSS server: the same
 * script language (ImportEngineBase.Parse), each command done by the SQL operations of
 * TssDbOps (through a CachedTssDbOps over TssDbOpsWrapper, one per import). Connect checks the
 * user's stored password hash (BCrypt, or the older MD5), ActivateRole that the user holds the
 * role; commands that need a connection are skipped without one, as in ImportEngine.
 */
namespace Velletec.TSS.Client.Script
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Microsoft.Data.SqlClient;

    using Velletec.TSS.Client.Abstractions;
    using Velletec.TSS.Client.Entities;

    /// <summary>
    /// Keeps per-import state on the instance. The operations object, the logged-in user and the
    /// active role are replaced at the start of each Import and are then changed by Connect,
    /// Disconnect and ActivateRole as the script runs. Later commands such as WriteLog therefore
    /// see what earlier ones set.
    /// </summary>
    public class ImportEngineDb : ImportEngineBase, IDbImportEngine
    {
        private const string PublicAccess = "*";

        /// <summary>
        /// Replaced by a fresh CachedTssDbOps in each Import, so nothing cached by one import is
        /// seen by the next.
        /// </summary>
        private ITssDbOps _dbOps;
        /// <summary>
        /// The user whose password check last succeeded; null before Connect, after a failed
        /// Connect and after Disconnect. WriteLog stores it as the log entry's user.
        /// </summary>
        private string _user;
        /// <summary>
        /// Set only by an ActivateRole that finds the role held, and cleared by every Connect and
        /// Disconnect; WriteLog stores it as the entry's role.
        /// </summary>
        private string _role;

        public ImportEngineDb()
        {
            // Keys are the lowercase command names. Connect, SetCurrentDirectory, SetDomain and
            // SetServer are marked IsConnectionRequired = false so they run before a successful
            // Connect. WriteData and WriteDataOnce share CmdWriteData and differ only in whether
            // an existing value is kept.
            StringToCommand = new Dictionary<string, FuncAndTransform>()
                                  {
                                      { "activaterole", new FuncAndTransform { Func = CmdActivateRole, Transform = TransformEmpty } },
                                      { "addauthority", new FuncAndTransform { Func = CmdAddAuthority, Transform = TransformEmpty } },
                                      { "addcontainment", new FuncAndTransform { Func = CmdAddContainment, Transform = TransformEmpty } },
                                      { "cloneobject", new FuncAndTransform { Func = CmdCloneObject, Transform = TransformEmpty } },
                                      { "connect", new FuncAndTransform { Func = CmdConnect, Transform = null, IsConnectionRequired = false } },
                                      { "createobject", new FuncAndTransform { Func = CmdCreateObject, Transform = TransformEmpty } },
                                      { "deleteobject", new FuncAndTransform { Func = CmdDeleteObject, Transform = TransformEmpty } },
                                      { "disconnect", new FuncAndTransform { Func = CmdDisconnect, Transform = TransformEmpty } },
                                      { "removeauthority", new FuncAndTransform { Func = CmdRemoveAuthority, Transform = TransformEmpty } },
                                      { "removecontainment", new FuncAndTransform { Func = CmdRemoveContainment, Transform = TransformEmpty } },
                                      { "renameobject", new FuncAndTransform { Func = CmdRenameObject, Transform = TransformEmpty } },
                                      { "setcurrentdirectory", new FuncAndTransform { Func = CmdSetCurrentDirectory, Transform = TransformEmpty, IsConnectionRequired = false } },
                                      { "setdomain", new FuncAndTransform { Func = CmdSetDomain, Transform = TransformEmpty, IsConnectionRequired = false } },
                                      { "setserver", new FuncAndTransform { Func = CmdSetServer, Transform = TransformEmpty, IsConnectionRequired = false } },
                                      { "writedata", new FuncAndTransform { Func = (context, arguments) => CmdWriteData(context, arguments, false), Transform = TransformWriteData } },
                                      { "writedataonce", new FuncAndTransform { Func = (context, arguments) => CmdWriteData(context, arguments, true), Transform = TransformWriteData } },
                                      { "writelog", new FuncAndTransform { Func = CmdWriteLog, Transform = TransformEmpty } },
                                  };
        }

        public IEnumerable<ImportStatus> Import(SqlConnection connection, string domain, string basePath, Encoding encoding, string path)
        {
            if (connection is null)
                throw new ArgumentNullException(nameof(connection));

            // A null encoding falls back to DefaultEncoding for reading this file, while Parse
            // still receives the caller's encoding as given, null included.
            var lines = File.ReadAllLines(path, encoding ?? Encoding.GetEncoding(DefaultEncoding));
            // With no basePath the script's own folder is used, and "." when FileInfo gives no
            // directory name.
            var commands = this.Parse(lines, basePath ?? new FileInfo(path).DirectoryName ?? ".", encoding);

            _dbOps = new CachedTssDbOps(new TssDbOpsWrapper());
            _user = null;
            _role = null;

            var context = new ImportContext(null, connection) { Connection = connection };
            // A domain given here seeds the context; otherwise the domain comes from the script's
            // SetDomain or from a Connect naming user@domain.
            if (!string.IsNullOrEmpty(domain))
            {
                context.Domain = domain;
            }

            var result = new List<ImportStatus>();
            try
            {
                foreach (var command in commands.Commands)
                {
                    // Commands that need a connection are dropped while unconnected and leave no
                    // entry in the result, so the list can be shorter than the script.
                    if (command.IsConnectionRequired && !context.IsConnected) continue;
                    context.CurrentCommand = command.Command;

                    ImportStatus commandResult;
                    try
                    {
                        commandResult = command.Func(context, command.Arguments);
                        // A handler that names no command text gets the parsed command's text, so
                        // every status says what ran.
                        if (string.IsNullOrEmpty(commandResult.Command))
                        {
                            commandResult.Command = command.Command;
                        }
                    }
                    catch (TssException tssException)
                    {
                        // A TssException keeps its own status code; any other exception becomes
                        // ScriptEx. Either way the loop goes on to the next command instead of
                        // ending the import.
                        commandResult = new ImportStatus { Code = tssException.Status.Code, Command = command.Command, Description = tssException.Message };
                    }
                    catch (Exception e)
                    {
                        commandResult = new ImportStatus { Code = StatusCode.ScriptEx, Command = command.Command, Description = e.Message };
                    }

                    result.Add(commandResult);
                    WriteReturnItemIfPresent(commandResult);
                }
            }
            finally
            {
                // Runs however the loop ends: the process's current directory is set to the
                // context's WorkingDirectory and the context is closed, waiting synchronously.
                Directory.SetCurrentDirectory(context.WorkingDirectory);
                context.CloseAsync().GetAwaiter().GetResult();
            }

            return result;
        }

        /// <summary>
        /// Every command reaches the database through the connection exposed by the context's
        /// SecurityService.
        /// </summary>
        private static SqlConnection Sql(IImportContext context) => context.SecurityService.Connection;

        /// <summary>
        /// Maps an operation's outcome to a status. True gives Success; false gives NoError rather
        /// than an error code, so adding an authority that already exists reports NoError.
        /// </summary>
        private static ImportStatus Result(bool done) => new ImportStatus { Code = done ? StatusCode.Success : StatusCode.NoError };

        private ImportStatus CmdConnect(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 2)
            {
                throw new TssException("Invalid connect command");
            }

            // Splits at the first '@' only. "u@D1" sets domain D1 and user u, "u@D1@x" sets domain
            // "D1@x", and a plain "u" keeps the current domain.
            string[] userAndDomain = arguments[0].Split(new[] { '@' }, 2);
            if (userAndDomain.Length > 1) context.Domain = userAndDomain[1];
            string user = userAndDomain[0];

            var stored = _dbOps.ReadUserPwd(Sql(context), context.Domain, user);
            // A missing or empty stored hash always fails. A hash starting with "$2" is checked
            // with BCrypt; any other is compared with the MD5 hash of the given password, ignoring
            // case.
            var valid = !string.IsNullOrEmpty(stored) &&
                        (stored.StartsWith("$2", StringComparison.Ordinal)
                            ? BCrypt.Net.BCrypt.Verify(arguments[1], stored)
                            : string.Equals(new Password(arguments[1]).HashMd5, stored, StringComparison.OrdinalIgnoreCase));

            // Only a valid login lets connection-bound commands run. A failed Connect also shuts
            // them off and forgets any earlier user, so the commands after a bad Connect
            // mid-script are skipped.
            context.IsConnected = valid;
            _user = valid ? user : null;
            _role = null;

            var command = string.IsNullOrEmpty(context.Domain) ?
                string.Format("Connect('{0}', '****')", user) :
                string.Format("Connect('{0}@{1}', '****')", user, context.Domain);

            return new ImportStatus { Code = valid ? StatusCode.Success : StatusCode.LoginFailure, Command = command };
        }

        private ImportStatus CmdDisconnect(IImportContext context, string[] arguments)
        {
            context.IsConnected = false;
            _user = null;
            _role = null;
            return new ImportStatus { Code = StatusCode.Success, Command = "Disconnect()" };
        }

        private ImportStatus CmdActivateRole(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 1)
            {
                throw new ImportException("activaterole", context.CurrentCommand);
            }

            // Looks for a containment with the current user as ancestor and the named role as
            // descendent in the current domain.
            var held = _dbOps.HasContainment(Sql(context), context.Domain, _user, arguments[0]);
            _role = held ? arguments[0] : null;
            // A role that is not held leaves no active role and reports NoError instead of failing
            // the import.
            return new ImportStatus { Code = held ? StatusCode.Success : StatusCode.NoError, Command = "ActivateRole(" + arguments[0] + ")" };
        }

        private ImportStatus CmdCreateObject(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 2)
            {
                throw new ImportException("createobject", context.CurrentCommand);
            }

            string objId = arguments[0];
            // FromString accepts the type's number or its name in any case and throws TssException
            // for anything else, which Import turns into a status.
            SecurityObjectType objectType = arguments[1].FromString();

            // An object of that id and type that is already present is left untouched and reported
            // as NoError, so running CreateObject again changes nothing.
            if (_dbOps.ExistingObjValue(Sql(context), context.Domain, objId, objectType, SecurityObjectAttribute.None))
            {
                return new ImportStatus { Code = StatusCode.NoError };
            }

            // InsertObjData also refuses an id held by an object of another type, which likewise
            // ends as NoError.
            if (!_dbOps.InsertObjData(Sql(context), context.Domain, objId, objectType, SecurityObjectAttribute.None))
            {
                return new ImportStatus { Code = StatusCode.NoError };
            }

            // A new Subject gets three public values in section Object: Create, DeleteLog and
            // ReadLog, taken from the third, fourth and fifth arguments and empty when absent. For
            // example, three arguments S1, Subject, r1 write Create=r1, DeleteLog="" and
            // ReadLog="". Their results are not checked.
            if (objectType == SecurityObjectType.Subject)
            {
                _dbOps.InsertDataData(Sql(context), context.Domain, objId, PublicAccess, "Object", "Create", arguments.Skip(2).FirstOrDefault() ?? string.Empty, true);
                _dbOps.InsertDataData(Sql(context), context.Domain, objId, PublicAccess, "Object", "DeleteLog", arguments.Skip(3).FirstOrDefault() ?? string.Empty, true);
                _dbOps.InsertDataData(Sql(context), context.Domain, objId, PublicAccess, "Object", "ReadLog", arguments.Skip(4).FirstOrDefault() ?? string.Empty, true);
            }

            return new ImportStatus { Code = StatusCode.Success };
        }

        private ImportStatus CmdDeleteObject(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 2)
            {
                throw new ImportException("deleteobject", context.CurrentCommand);
            }

            // Success only when a matching object row was deleted; its values, containments and
            // authorities go with it.
            return Result(_dbOps.DeleteObject(Sql(context), context.Domain, arguments[0], arguments[1].FromString()));
        }

        private ImportStatus CmdRenameObject(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 3)
            {
                throw new ImportException("renameobject", context.CurrentCommand);
            }

            // Renaming an id to itself reports Success without touching the database. Otherwise
            // arguments[2] is the new id, and an id already taken gives NoError.
            return Result(arguments[0] == arguments[2] || _dbOps.RenameObject(Sql(context), context.Domain, arguments[0], arguments[2]));
        }

        private ImportStatus CmdCloneObject(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 3)
            {
                throw new ImportException("cloneobject", context.CurrentCommand);
            }

            // The new id is arguments[2]; NoError when that id is taken or nothing was copied.
            return Result(_dbOps.CloneObject(Sql(context), context.Domain, arguments[0], arguments[2]));
        }

        private ImportStatus CmdAddAuthority(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 3)
            {
                throw new ImportException("addauthority", context.CurrentCommand);
            }

            // arguments[0] is the role and arguments[1] the object; an authority already present
            // yields NoError.
            return Result(_dbOps.InsertAuthData(Sql(context), context.Domain, arguments[0], arguments[1]));
        }

        private ImportStatus CmdRemoveAuthority(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 3)
            {
                throw new ImportException("removeauthority", context.CurrentCommand);
            }

            return Result(_dbOps.RemoveAuthData(Sql(context), context.Domain, arguments[0], arguments[1]));
        }

        private ImportStatus CmdAddContainment(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 4)
            {
                throw new ImportException("addcontainment", context.CurrentCommand);
            }

            // Ancestor is arguments[0] and descendent is arguments[2]; an existing containment
            // yields NoError.
            return Result(_dbOps.InsertContData(Sql(context), context.Domain, arguments[0], arguments[2]));
        }

        private ImportStatus CmdRemoveContainment(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 4)
            {
                throw new ImportException("removecontainment", context.CurrentCommand);
            }

            return Result(_dbOps.RemoveContData(Sql(context), context.Domain, arguments[0], arguments[2]));
        }

        /// <summary>
        /// arguments (from TransformWriteData): object, type, context id ("*", "@Global", ... or an
        /// object id), context type, section, key, value. The context id is the value's access.
        /// </summary>
        private ImportStatus CmdWriteData(IImportContext context, string[] arguments, bool preserveExisting)
        {
            string objId = arguments[0];
            SecurityObjectType objType = arguments[1].FromString();
            string access = arguments[2];

            // Ids longer than 32 characters are refused before any database access.
            if (objId.Length > 32)
            {
                throw new ImportException("writedata - length of object id can not be > 32", context.CurrentCommand);
            }

            // Values are written only for an existing object of the named type; a missing object
            // is reported as NoError with a reason instead of an error.
            if (!_dbOps.ExistingObjValue(Sql(context), context.Domain, objId, objType, SecurityObjectAttribute.None))
            {
                return new ImportStatus { Code = StatusCode.NoError, Description = "object does not exist" };
            }

            // WriteDataOnce keeps any stored value and writes nothing. It reports Success when
            // that value already equals the new one and NoError when it differs. The null default
            // lets "no value" be told apart from an empty one.
            if (preserveExisting)
            {
                var existing = _dbOps.ReadDataData(Sql(context), context.Domain, objId, objType, access, arguments[4], arguments[5], null);
                if (existing != null)
                {
                    return Result(existing == arguments[6]);
                }
            }

            // Overwrite is always on here, so WriteData replaces a stored value and WriteDataOnce
            // reaches this only when none was found.
            return Result(_dbOps.InsertDataData(Sql(context), context.Domain, objId, access, arguments[4], arguments[5], arguments[6], true));
        }

        private ImportStatus CmdWriteLog(IImportContext context, string[] arguments)
        {
            if (arguments.Length < 2)
            {
                throw new ImportException("writelog", context.CurrentCommand);
            }

            string text = arguments[0];
            // The type falls back to 0 when it is not a number and is only echoed in the status
            // text, never stored.
            int type = int.TryParse(arguments[1], out type) ? type : 0;
            var timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

            // The entry carries the connected user and active role, null when there is none, and
            // this machine's name as the workstation.
            _dbOps.InsertLogData(Sql(context), context.Domain, _user, _role, Environment.MachineName, timestamp, text);

            return new ImportStatus { Code = StatusCode.Success, Command = $"WriteLog('{text}', {type})" };
        }
    }
}
