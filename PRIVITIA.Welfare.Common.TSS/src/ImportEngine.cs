/*
 * Reads a script of commands, one per line with fields separated by '|', and runs them against a
 * security service, producing one status per command that actually runs. Parse lowercases each
 * command name, splits off its arguments and looks the name up in StringToCommand to bind a
 * handler delegate and an optional argument transform. An "import" line parses another file in
 * place, between echo markers, so the result stays one flat list. Import then walks that list
 * lazily, sharing one ImportContext that holds the service, the connection flag, the current
 * command text, the domain, the host and the look-in role. When enumeration ends, the starting
 * working directory is restored and the context is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.Common.TSS.Exceptions;
using Math = System.Math;

namespace PRIVITIA.Welfare.Common.TSS
{
	/// <summary>
	/// Holds only static members; all state for a run lives in the ImportContext passed to each
	/// handler.
	/// </summary>
	public class ImportEngine
	{

		///<summary>The separators used for desecting strings of commands.</summary>
		private static readonly char[] Separators = { '|', '\n' };

		#region Command Handling

		/// <summary>
		/// Import an entire command file to the security service instance.
		/// </summary>
		/// <param name="securityService">The security service instance.</param>
		/// <param name="path">The path to import the commands.</param>
        /// <param name="encoding">Text encoding of the commands file being imported, null for default LATIN1.</param>
		/// <returns>A collection of <see cref="ImportStatus"/> objects containing the status of each command executed.</returns>
		/// <exception cref="ImportException">Throw if any exception occurs during the import process.</exception>
		public static IEnumerable<ImportStatus> Import(ISecurityService securityService, string path, Encoding encoding=null)
		{
			// DirectoryName is null for a root path, hence the "." fallback; this directory is the
			// base for every nested "import" line, at any depth.
			var basePath = new FileInfo(path).DirectoryName ?? ".";

			// The LATIN1 name resolves to ISO-8859-1 in .NET; the caller's encoding, or null, is
			// passed on so nested imports read the same way.
			var lines = File.ReadAllLines(path, encoding ?? Encoding.GetEncoding(DefaultEncoding));
			return Import(securityService, lines, basePath, encoding);
		}

		/// <summary>
		/// Import a string of commands to the security service instance.
		/// </summary>
		/// <param name="securityService">The security service instance.</param>
		/// <param name="commands">The commands collection.</param>
		/// <param name="basePath">base path used for importing.</param>
        /// <param name="encoding">Text encoding used of the commands file being imported, null for default LATIN1</param>
		/// <returns>A collection of <see cref="ImportStatus"/> objects containing the status of each command executed.</returns>
		/// <exception cref="ImportException">Throw if any exception occurs during the import process.</exception>
		public static IEnumerable<ImportStatus> Import(ISecurityService securityService, IEnumerable<string> commands, string basePath = ".", Encoding encoding = null)
		{
			// Parsing happens now, so a malformed "import" line or a nested parse failure throws
			// ImportException at call time, before any command runs.
			var importCommands = Parse(commands, basePath, encoding);
			return Import(securityService, importCommands);
		}

		/// <summary>
		/// Import commands to the security service instance.
		/// </summary>
		/// <param name="securityService">The security service instance.</param>
		/// <param name="importCommands">The import commands.</param>
		/// <returns>A collection of <see cref="ImportStatus"/> objects containing the status of each command executed.</returns>
		/// <exception cref="ImportException">Throw if any exception occurs during the import process.</exception>
		public static IEnumerable<ImportStatus> Import(ISecurityService securityService, ImportCommands importCommands)
		{
			// The context, and with it the working directory to restore later, is created when
			// this method is called, not when the results are first enumerated. A null service
			// gives an unconnected context, so only connection-free commands run until a Connect
			// succeeds.
			return Import(new ImportContext(securityService), importCommands.Commands);
		}

		/// <summary>
		/// Import commands to the security service instance.
		/// </summary>
		/// <param name="context">The import context to use.</param>
		/// <param name="commands">The import commands.</param>
		/// <returns>A collection of <see cref="ImportStatus"/> objects containing the status of each command executed.</returns>
		/// <exception cref="ImportException">Throw if any exception occurs during the import process.</exception>
		private static IEnumerable<ImportStatus> Import(ImportContext context, IEnumerable<ImportCommand> commands)
		{
			// This is an iterator: each command runs only when the caller asks for the next
			// status, and the finally block runs when enumeration finishes, an exception escapes,
			// or the enumerator is disposed.
			try
			{
				foreach (var command in commands)
				{
					// A command needing a connection is skipped without producing any status while
					// not connected; for example, after a failed Connect every following WriteData
					// line simply disappears from the results.
					if (!command.IsConnectionRequired || context.IsConnected)
					{
						// Set before invoking so handlers can quote the line in an ImportException
						// and RetryCommand can find the failed command again by its text.
						context.CurrentCommand = command.Command;
						ImportStatus importStatus;
						try
						{
							// Exceptions other than TssException are not caught here and end the
							// enumeration, after the finally block has run.
							importStatus = command.Func.Invoke(context, command.Arguments);
							// Handlers that return only a code get the raw command line as their
							// Command text.
							if (string.IsNullOrEmpty(importStatus.Command))
							{
								importStatus.Command = command.Command;
							}
						}
						catch (TssException ex)
						{
							importStatus = new ImportStatus();
							if (ex.InnerException != null)
							{
								// Only a TssException wrapping an inner exception whose message
								// contains "Read data failed" triggers a reconnect and replay; any
								// other TssException becomes a failure status.
								if (ex.InnerException.Message.Contains("Read data failed"))
								{
									importStatus = RetryCommand(context, commands);
								}
								else
								{
									// Status codes may be negative; the absolute value is
									// reported. Math.Abs throws OverflowException for
									// Int32.MinValue.
									importStatus.Code = Math.Abs(ex.Status.Code);
									importStatus.Command = command.Command;
									importStatus.Description = ex.Message;
								}
							}
							else
							{
								importStatus.Code = Math.Abs(ex.Status.Code);
								importStatus.Command = command.Command;
								importStatus.Description = ex.Message;
							}
						}
						// In the retry case this status describes the replayed command, or a
						// warning with code 0 if the replay could not be done.
						yield return importStatus;
					}
				}
			}
			finally
			{
				// Undoes any SetCurrentDirectory commands; Close then releases the look-in role
				// and any service opened by Connect, while a service passed in by the caller stays
				// open.
				Directory.SetCurrentDirectory(context.WorkingDirectory);
				context.Close();
			}
		}

		/// <summary>
		/// Replays the first Connect and the first ActivateRole found anywhere in the list, then
		/// runs again the first command whose text equals CurrentCommand. Both Connect and
		/// ActivateRole must be present; otherwise, or when the replay throws, a warning status
		/// with code 0 is returned instead of an exception.
		/// </summary>
		private static ImportStatus RetryCommand(ImportContext context, IEnumerable<ImportCommand> commands)
		{
			var importStatus = new ImportStatus();
            // Delegate equality holds here because the table stores static method groups, and two
            // delegates for the same static method compare equal.
            if (commands.Any(c => c.Func == CmdConnect))
            {
                if (commands.Any(d => d.Func == CmdActivateRole))
                {
                    try
                    {
                        var connect = commands.First(c => c.Func == CmdConnect);
                        var activateRole = commands.First(d => d.Func == CmdActivateRole);
                        var failedCommand = commands.First(e => e.Command == context.CurrentCommand);
                        // The Connect and ActivateRole statuses are overwritten; only the re-run
                        // command's status is returned. CmdConnect swallows its own failures, so a
                        // failed reconnect shows up only when the later calls fail.
                        importStatus = connect.Func.Invoke(context, connect.Arguments);
                        importStatus = activateRole.Func.Invoke(context, activateRole.Arguments);
                        importStatus = failedCommand.Func.Invoke(context, failedCommand.Arguments);
						importStatus.Command = failedCommand.Command;
                        // Formatting with no arguments returns the text unchanged.
                        importStatus.Description = string.Format("Retry succeeded.");
                    }
                    catch (Exception ex)
                    {
                        // Any exception during the replay is turned into a warning with code 0, so
                        // the caller's enumeration continues with the next command.
                        importStatus.Description =
                            string.Format(
                                "Warning: Import command failed, exception message:{0}",
                                ex.Message);
                        importStatus.Code = 0;
                        importStatus.Command = context.CurrentCommand;
                    }
					// Returns from inside the nested checks; falling through to the code below
					// means Connect or ActivateRole was missing from the list.
					return importStatus;
                }
            }
            importStatus.Description = string.Format("Warning: Import command failed.");
            importStatus.Code = 0;
            importStatus.Command = context.CurrentCommand;
            return importStatus;
        }
        #endregion

		#region Command Parsing

		/// <summary>
		/// Parse a string of commands into import arguments hierarchy.
		/// </summary>
		/// <param name="commands">The string of commands.</param>
		/// <param name="basePath">base path used for importing.</param>
        /// <param name="encoding">Encoding of the commands file being imported (only used for imported commands, not the main command set being read).</param>
		/// <returns>A collection of <see cref="ImportCommand"/> objects.</returns>
		/// <exception cref="ImportException">Thrown if any exception occurs during the parse process.</exception>
		public static ImportCommands Parse(IEnumerable<string> commands, string basePath = ".", Encoding encoding = null)
		{
			// Lines are handled one at a time; a command never spans lines, and blank lines or
			// lines starting with "//" after leading whitespace add nothing.
			var result = new ImportCommands();

			foreach (var commandText in commands)
			{
				// skip empty or comment lines
				if (string.IsNullOrWhiteSpace(commandText) ||
					commandText.TrimStart().StartsWith("//"))
				{
					continue;
				}

				// Only trailing whitespace is removed, so leading spaces stay part of the command
				// name and an indented command does not match any key in StringToCommand.
				var newString = commandText.TrimEnd();

				// first, substitute object aliases.
				newString = SecurityObjectTypeUtil.ReplaceAllTypeStrings(newString);

				// Split command line to name and arguments.
				var pairs = newString.Split(Separators, 2);

				// Command name.
				var commandName = pairs[0].ToLowerInvariant();

				// If Import, we have to recursively call Parse.
				if (commandName == "import")
				{
					// An "import" line with no path aborts the whole parse, including any parent
					// file being parsed.
					if (pairs.Length < 2)
					{
						throw new ImportException("import", newString);
					}

					var path = "";
					try
					{
						// Path.Combine ignores basePath when the given path is rooted. Nested
						// files resolve against the top-level basePath, not the directory of the
						// file that imports them.
						path = Path.Combine(basePath, pairs[1]);
                        // Import each file separately, then append the commands of each set to the result
                        // so the list of commands stays one-dimensional rather than a tree
                        var nestedCommands = ImportEngine.Parse(File.ReadAllLines(path,
                            encoding ?? Encoding.GetEncoding(DefaultEncoding)), basePath, encoding);
                        // The BEGIN and END markers are echo commands that need no connection, so
                        // they appear in the results even while disconnected.
                        result.Commands.Add(CreateEchoCommand(string.Format("\n// BEGIN - {0}\n", path)));
                        result.Commands.AddRange(nestedCommands.Commands);
                        result.Commands.Add(CreateEchoCommand(string.Format("\n// END - {0}\n", path)));
					}
					catch (IOException importFileIOException)
					{
						// A missing or unreadable file does not stop parsing; it becomes an
						// invalid placeholder command. Exceptions that are not IOException, such
						// as UnauthorizedAccessException or a nested ImportException, are wrapped
						// and rethrown by the catch below.
						string fileNotFoundImportCommandText;
						if (importFileIOException is FileNotFoundException || importFileIOException is DirectoryNotFoundException)
						{
							// assume that the file was not found
							fileNotFoundImportCommandText = string.Format("Import('{0}'). File not found", path);
						}
						else
						{
							// no idea what happened, but something failed. it is most likely an unavailable/hiden/or sharing issue
							// but report what happened explicitly, in case it may be explanitory
							fileNotFoundImportCommandText = string.Format("Import('{0}'). Failed to read due to: {1}", path, importFileIOException.Message);
						}

						// The placeholder keeps the default IsConnectionRequired of true, so its
						// code-0 status appears only while connected and is skipped otherwise.
						var  priorCommand = new ImportCommand
						{
							Command = string.Format("{0} ({1})", newString, fileNotFoundImportCommandText),
							Func = (c, a) => new ImportStatus
										{
											Code = 0,
											Command = fileNotFoundImportCommandText
										},
							IsValid = false
						};
						result.Commands.Add(priorCommand);
					}
					catch (Exception e)
					{
						throw new ImportException("import", newString, e);
					}

				}
				else if (StringToCommand.ContainsKey(commandName))
				{
					// Every '|' or newline separates an argument, and empty fields stay as empty
					// strings: "addauthority|R1||O1|T" gives ["R1", "", "O1", "T"] until a
					// transform removes the empty field.
					var arguments = pairs.Length > 1 ? pairs[1].Split(Separators) : new string[0];
					var func = StringToCommand[commandName];

					// Connect, FindData and SetLookIn have no transform, so their empty fields
					// keep their positions; FindData, for example, treats an empty second field as
					// type "All".
					if (func.Transform != null)
					{
						// The transform receives the full line so it can quote it in an exception,
						// and may return a different number of arguments.
						arguments = func.Transform(newString, arguments);
					}

					var command = new ImportCommand
					{
						Arguments = arguments,
						Command = newString,
						Func = func.Func,
						IsConnectionRequired = func.IsConnectionRequired
					};

					result.Commands.Add(command);
				}
				else
				{
					var unknownCommandString = string.Format("Unknown command: {0}", newString);
					// Like the missing-file placeholder, this needs a connection by default and
					// yields code 0 with the "Unknown command" text when it runs.
					result.Commands.Add(new ImportCommand
					{
						Command = string.Format("{0} (Unknown)", newString),
						Func = (c, a) => new ImportStatus
						{
							Code = 0,
							Command = unknownCommandString
						},
						IsValid = false
					});
				}
			}

			return result;
		}

        /// <summary>
        /// Create an import command that will simply 'echo' a message string when executed.
        /// </summary>
        /// <param name="message">The message to echo.</param>
        /// <returns>The echo command.</returns>
        private static ImportCommand CreateEchoCommand(string message)
        {
            // Built directly, not parsed, so Command stays unset and the echoed text travels as
            // the only argument.
            ImportCommand command = new ImportCommand();
            command.Arguments = new string [] { message };
            command.Func = CmdEcho;
            // Needs no connection, so markers appear even when the commands between them are
            // skipped.
            command.IsConnectionRequired = false;
            return command;
        }

		#endregion

		#region ImportCommand Transforms
		/// <summary>
		/// Dropping empty fields shifts later arguments left: ["R1", "", "O1", "T"] becomes ["R1",
		/// "O1", "T"], which is the layout that AddAuthority indexes into.
		/// </summary>
		private static string[] TransformEmpty(string command, string[] arguments)
		{
			return arguments.Where(a => a.Length > 0).ToArray();
		}
		#endregion

		#region ImportCommand Delegates

		/// <summary>
		/// A TssException from the service is turned into a status here, so it never reaches
		/// Import's retry logic.
		/// </summary>
		private static ImportStatus CmdActivateRole(ImportContext context, params string[] arguments)
		{
			// Throws ImportException, which Import does not catch, so a missing role id ends the
			// run.
			if (arguments.Length < 1)
			{
				throw new ImportException("activaterole", context.CurrentCommand);
			}

			var roleId = arguments[0];
			try
			{
				context.SecurityService.ActivateRole(roleId);

				return new ImportStatus
				{
					Code = 1,
					Command = string.Format("ActivateRole({0})", roleId)
				};
			}
			catch (TssException exception)
			{
				return Map(exception.Status);
			}
		}

		/// <summary>
		/// Expects role id, object id and object type; the role is opened as a Role regardless of
		/// anything else on the line.
		/// </summary>
		private static ImportStatus CmdAddAuthority(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 3)
			{
				throw new ImportException("addauthority", context.CurrentCommand);
			}

			var roleId = arguments[0];
			var objectId = arguments[1];
			var objectType = SecurityObjectTypeUtil.FromString(arguments[2]);

			var success = 0;
			// Both objects are opened for read, write and authority and disposed when the block
			// ends; a failure to open either propagates to Import.
			using (var securityObj = context.SecurityService.OpenObject(roleId, SecurityObjectType.Role, OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
			using (var descendent = context.SecurityService.OpenObject(objectId, objectType, OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
			{
				// Code 1 only when AddAuthority reports success; otherwise 0.
				if (securityObj.AddAuthority(descendent))
				{
					success = 1;
				}
			}

			return new ImportStatus
			{
				Code = success
			};
		}

		/// <summary>
		/// Expects parent id and type, then child id and type; both types are converted from their
		/// text names.
		/// </summary>
		private static ImportStatus CmdAddContainment(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 4)
			{
				throw new ImportException("addcontainment", context.CurrentCommand);
			}
			var parentId = arguments[0];
			var parentType = arguments[1];
			var childId = arguments[2];
			var childType = arguments[3];
			var success = 0;
			using (var parentObj = context.SecurityService.OpenObject(parentId, SecurityObjectTypeUtil.FromString(parentType), OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
			using (var childObj = context.SecurityService.OpenObject(childId, SecurityObjectTypeUtil.FromString(childType), OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
			{
				// Code 1 only when AddContainment reports success; otherwise 0.
				if (parentObj.AddContainment(childObj))
				{
					success = 1;
				}
			}

			return new ImportStatus
			{
				Code = success
			};
		}

		/// <summary>
		/// Builds a script of CreateObject, AddContainment, AddAuthority and WriteData lines
		/// describing one object, in the same '|' format Parse accepts, and returns it as Output.
		/// </summary>
		private static ImportStatus CmdBrowseObject(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 2)
			{
				throw new ImportException("browseobject", context.CurrentCommand);
			}

			var id = arguments[0];
			var type = SecurityObjectTypeUtil.FromString(arguments[1]);

			// The third argument is either a context object id or an option word:
			// "browseobject|R1|T|all" uses "all" as the options and reads no context data, while
			// "browseobject|R1|T|O1|T2|owner" reads data for O1 and uses "owner".
			var objectId = arguments.Length > 2 ? arguments[2] : "";
			// Without a fourth argument the context type is the enum value 0.
			var objectType = (SecurityObjectType)(arguments.Length > 3 ? SecurityObjectTypeUtil.FromString(arguments[3]) : 0);
			var optionsString = BrowseObjectOptions.Contains(objectId.ToLowerInvariant()) ? objectId : (arguments.Length > 4 ? arguments[4] : "");
			// Option words are matched case-insensitively; anything else, including "", selects
			// the default flags.
			var flags = BrowseObjectOptionsToEnumAttribute(optionsString);

			var contents = new StringBuilder();
			contents.Append("\r\n// ------------------------------ Browse Object Result ------------------------------\r\n");
			using (var obj = context.SecurityService.OpenObject(id, type, OpenAttribute.Read | OpenAttribute.Authority))
			{
				// 1. Create Object
				contents.Append("\r\n// Create object\r\n");
				contents.AppendFormat("CreateObject|{0}|{1}\r\n", id, SecurityObjectTypeUtil.ToString(type));

				// 2. Containment
				var containments = obj.GetContainments("", SecurityObjectType.All, flags).ToArray();

				if (containments.Length > 0)
				{
					contents.Append("\r\n// Containment\r\n");
					foreach (var c in containments)
					{
						contents.AppendFormat("AddContainment|{0}|{1}|{2}|{3}\r\n", id, SecurityObjectTypeUtil.ToString(type), c.Id, SecurityObjectTypeUtil.ToString(c.Type));
					}
				}

				// 3. Authority (role only)
				if (type == SecurityObjectType.Role)
				{
					// Authority lines are written only for roles; containment lines are written
					// for any type.
					var authorities = obj.GetAuthorities("", SecurityObjectType.All, flags).ToArray();
					if (authorities.Length > 0)
					{
						contents.Append("\r\n// Authority\r\n");
						foreach (var a in authorities)
						{
							contents.AppendFormat("AddAuthority|{0}|{1}|{2}\r\n", id, a.Id, SecurityObjectTypeUtil.ToString(a.Type));
						}
					}
				}

				// 4. Data of object
				if (objectId != "" && objectId != "*" && !BrowseObjectOptions.Contains(objectId.ToLowerInvariant()))
				{
					using (var contextObj = context.SecurityService.OpenObject(objectId, objectType, OpenAttribute.Read | OpenAttribute.Authority))
					{
						// ExpandDataItem restores long keys that TransformWriteData shortened, so
						// the emitted lines carry the original key.
						var dataItems = obj.GetDataItems("", "", contextObj).Select(ExpandDataItem).ToArray();
						if (dataItems.Length > 0)
						{
							contents.AppendFormat("\r\n// Data for {0}\r\n", objectId);

							foreach (var i in dataItems)
							{
								contents.AppendFormat("WriteData|{0}|{1}|{2}|{3}|{4}|{5}|{6}\r\n", id, SecurityObjectTypeUtil.ToString(type), contextObj.Id, SecurityObjectTypeUtil.ToString(contextObj.Type), i.Section, i.Key, i.Value);
							}
						}
					}
				}

				// 5. Public data of object
				var publicData = obj.GetDataItems("", "", ReadAttribute.Public).Select(ExpandDataItem).ToArray();
				if (publicData.Length > 0)
				{
					contents.Append("\r\n// Public data\r\n");
					foreach (var i in publicData)
					{
						contents.AppendFormat("WriteData|{0}|{1}|*|*|{2}|{3}|{4}\r\n", id, SecurityObjectTypeUtil.ToString(type), i.Section, i.Key, i.Value);
					}
				}

				// 6. Global data of object
				var globalData = obj.GetDataItems("", "", ReadAttribute.Global).Select(ExpandDataItem).ToArray();
				if (globalData.Length > 0)
				{
					contents.Append("\r\n// Global data\r\n");
					foreach (var i in globalData)
					{
						contents.AppendFormat("WriteData|{0}|{1}|@Global|*|{2}|{3}|{4}\r\n", id, SecurityObjectTypeUtil.ToString(type), i.Section, i.Key, i.Value);
					}
				}
			}

			return new ImportStatus
			{
				Code = 1,
				Command = string.Format("Browse({0}, '', '')", id),
				Output = contents.ToString()
			};
		}

		/// <summary>
		/// Maps a browse option word to enumeration flags; "imp", "script", "" and any unknown word
		/// all fall to the default.
		/// </summary>
		private static EnumAttribute BrowseObjectOptionsToEnumAttribute(string options)
		{
			switch (options.ToLowerInvariant())
			{
				case "all":
					return EnumAttribute.Descendent | EnumAttribute.Deep | EnumAttribute.ShowSys;
				case "owner":
					return EnumAttribute.Owner | EnumAttribute.ShowSys;
				case "expand":
					return EnumAttribute.Descendent | EnumAttribute.SysObject;
				default: // "imp","script",""
					return EnumAttribute.Descendent | EnumAttribute.ShowSys;
			}
		}

		/// <summary>
		/// Expects source id, type and new id; the new object has the same type as the source.
		/// </summary>
		private static ImportStatus CmdCloneObject(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 3)
			{
				throw new ImportException("cloneobject", context.CurrentCommand);
			}

			var id = arguments[0];
			var type = SecurityObjectTypeUtil.FromString(arguments[1]);
			var newId = arguments[2];

			var success = 0;
			// The source is opened with Exclusive, and the new object is created inside the same
			// using statement, so both are disposed together.
			using (var oldObj = context.SecurityService.OpenObject(id, type, OpenAttribute.Write | OpenAttribute.Authority | OpenAttribute.Exclusive))
			using (var newObj = context.SecurityService.CreateObject(newId, type))
			{
				// Writing the %SYS%/Clone key with the source object as the context is the single
				// call that copies it; its result becomes the status code.
				if (newObj.Write(SysSection, SysKeyClone, "", oldObj))
				{
					success = 1;
				}
			}

			return new ImportStatus
			{
				Code = success
			};
		}

		/// <summary>
		/// Always reports code 0 when the call returns; a failure reaches Import only as an
		/// exception.
		/// </summary>
		private static ImportStatus CmdCompressServer(ImportContext context, params string[] arguments)
		{
			context.SecurityService.CompressServer();
			return new ImportStatus
			{
				Code = 0,
				Command = "CompressServer()"
			};
		}

		/// <summary>
		/// Expects "user" or "user@domain", a password and an optional second secret. It always
		/// replaces any existing connection and never throws once the argument count is met.
		/// </summary>
		private static ImportStatus CmdConnect(ImportContext context, params string[] arguments)
		{
            //if we don't have at least 2 parameters
		    if (arguments.Length < 2)
		    {
                // This TssException has no inner exception, so Import reports it as a plain
                // failure and does not retry.
                throw new TssException(string.Format("Invalid connect command"));
		    }

		    // Splits only at the first '@': "bob@dom@x" gives user "bob" and domain "dom@x". The
		    // domain is stored on the context and kept for later connects.
		    var userAndDomain = arguments[0].Split(new[] { '@' }, 2);
			if (userAndDomain.Length > 1)
			{
				context.Domain = userAndDomain[1];
			}
			var id = userAndDomain[0];
			var password = arguments[1];
			var hiddenPassword = "'****'";

			if (arguments.Length > 2)
			{
				// Both secrets travel to Connect as one string joined by a tab.
				password = string.Format("{0}\t{1}", password, arguments[2]);
				hiddenPassword = "'****', '****'";
			}

			// Closing first also clears IsConnected, so a failed connect leaves the run
			// disconnected and later commands needing a connection are skipped.
			context.Close();

			int status;
			string commandText;

			try
			{
				var port = SecurityService.DefaultPort;
				var host = context.Host;
				// "[::1]:9000" contains "]:", so the port is 9000 and the host is "[::1]"; a bare
				// IPv6 address such as "::1" splits into more than two parts and keeps the default
				// port.
				if (context.Host.Contains("]:"))
				{
					// IPV6 with port number
					var address = context.Host.Split(':');
					port = Convert.ToInt32(address[address.Length - 1]);
					host = context.Host.Substring(0, context.Host.LastIndexOf("]", StringComparison.Ordinal) + 1);
				}
				else if (context.Host.Split(':').Length == 2)
				{

					// Not IPV6 with port number
					// It should be only one ':' in the string if a port id also there.
					var address = context.Host.Split(':');
					port = Convert.ToInt32(address[1]);
					host = context.Host.Substring(0, context.Host.LastIndexOf(":", StringComparison.Ordinal));
				}

				// Host is read here, so SetServer must come before Connect; a null Host or a
				// non-numeric port throws inside this try and yields status 0.
				context.SecurityService = new SecurityService(host, port, context.Domain);
				// Marks this service as owned by the run, so Close and the end of Import will
				// close it.
				context.CloseSecurityService = true;
				context.SecurityService.Connect(id, password);
				context.IsConnected = true;
				status = 1;
			}
			catch (Exception)
			{
				// All failures are swallowed, including bad credentials and bad host text; the
				// only trace is code 0 and IsConnected staying false.
				status = 0;
			}

			// Only masked passwords ever appear in the status text.
			commandText = string.IsNullOrEmpty(context.Domain) ?
				string.Format("Connect('{0}', {1})", id, hiddenPassword) :
				string.Format("Connect('{0}@{1}', {2})", id, context.Domain, hiddenPassword);

			return new ImportStatus
			{
				Code = status,
				Command = commandText
			};
		}

		/// <summary>
		/// Expects id and type; for roles, optional third to fifth arguments give the Create,
		/// DeleteLog and ReadLog values.
		/// </summary>
		private static ImportStatus CmdCreateObject(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 2)
			{
				throw new ImportException("createobject", context.CurrentCommand);
			}

			var id = arguments[0];
			var type = SecurityObjectTypeUtil.FromString(arguments[1]);

			try
			{
				// A successful open means the object exists, so the result is code 0 and nothing
				// is created.
				using (context.SecurityService.OpenObject(id, type, OpenAttribute.Read | OpenAttribute.Authority))
				{
					// Object already exists
					return new ImportStatus { Code = 0 }; // Fail
				}
			}
			catch (TssOpenException)
			{
				// We should get an 'Open failed' exception if the object doesn't exist
			}

			using (var created = context.SecurityService.CreateObject(id, type))
			{
				if (type == SecurityObjectType.Role)
				{
					// for roles we log object creation, deletion, and read
					created.Write("Object", "Create", arguments.Skip(2).FirstOrDefault() ?? string.Empty, WriteAttribute.Public);
					created.Write("Object", "DeleteLog", arguments.Skip(3).FirstOrDefault() ?? string.Empty, WriteAttribute.Public);
					created.Write("Object", "ReadLog", arguments.Skip(4).FirstOrDefault() ?? string.Empty, WriteAttribute.Public);
				}
			}

			return new ImportStatus { Code = 1 };
		}

		/// <summary>
		/// At least two arguments are required, although only the first, the log name, is passed to
		/// the service.
		/// </summary>
		private static ImportStatus CmdDeleteLog(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 2)
			{
				throw new ImportException("deletelog", context.CurrentCommand);
			}

			var filename = arguments[0];
			context.SecurityService.DeleteLog(filename);
			// The result reflects the service's last status, with the code made non-negative by
			// Map.
			return GetStatus(context.SecurityService);
		}

		private static ImportStatus CmdDeleteObject(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 2)
			{
				throw new ImportException("deleteobject", context.CurrentCommand);
			}

			var id = arguments[0];
			var type = SecurityObjectTypeUtil.FromString(arguments[1]);

			var success = 0;
			// Deletes with DeleteAttribute.All; the boolean result becomes code 1 or 0.
			if (context.SecurityService.DeleteObject(id, type, DeleteAttribute.All))
			{
				success = 1;
			}

			return new ImportStatus
			{
				Code = success
			};
		}

		/// <summary>
		/// Close shuts only a service opened by Connect, but it always clears IsConnected, so even
		/// a caller-supplied service is unused by later connection-requiring commands.
		/// </summary>
		protected static ImportStatus CmdDisconnect(ImportContext context, params string[] arguments)
		{
			context.Close();

			return new ImportStatus
			{
				Code = 1,
				Command = "Disconnect()"
			};
		}

		/// <summary>
		/// Needs no connection; the DoNotDisplay code tells the client to show only Output.
		/// </summary>
		private static ImportStatus CmdDisplayStatus(ImportContext context, params string[] arguments)
		{
			if (context.SecurityService == null)
			{
				// With no service at all the output reports zeros and an empty description.
				return new ImportStatus
				{
					Code = ImportStatus.DoNotDisplay,
					Output = "Status(0, 0, '')"
				};
			}

			var status = context.SecurityService.Status;
			return new ImportStatus
			{
				Code = ImportStatus.DoNotDisplay,
                Output = string.Format("Status(1, {0}, '{1}')", status.Code, status.Description)
			};
		}

		/// <summary>
		/// Expects a date and time and a file name, then an optional separator (default ",") and a
		/// mode: "a" appends, "w" (default) overwrites.
		/// </summary>
		private static ImportStatus CmdEnumLog(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 2)
			{
				throw new ImportException("enumlog", context.CurrentCommand);
			}

			var dateTime = arguments[0];
			var filename = arguments[1];
			var seperator = arguments.Length > 2 ? arguments[2] : ",";
			var reOn = arguments.Length > 3 ? arguments[3] : "w";

			if (reOn != "a" && reOn != "w")
			{
				throw new ImportException("enumlog", context.CurrentCommand);
			}

			// A relative file name resolves against the current directory, which
			// SetCurrentDirectory may have changed; Encoding.Default depends on the runtime and
			// system.
			using (var outFile = new StreamWriter(File.Open(filename, reOn == "a" ? FileMode.Append : FileMode.Create), Encoding.Default))
			{
				foreach (var item in context.SecurityService.GetLogItems(dateTime))
				{
					// Each log item becomes one line of user, role, workstation, time, text and
					// type, joined by the separator.
					var text = string.Join(seperator, new[] { item.User, item.Role, item.Workstation, item.Time, item.Text, item.Type.ToString() });
					outFile.WriteLine("{0}", text);
				}
			}

			return new ImportStatus
			{
				Code = 1,
				Command = string.Format("EnumLog('{0}', {1})", dateTime, filename)
			};
		}

		/// <summary>
		/// Searches the public data of every object reachable from the look-in role and returns
		/// matches as WriteData lines in Output.
		/// </summary>
		private static ImportStatus CmdFindData(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 1)
			{
				throw new ImportException("finddata", context.CurrentCommand);
			}

			// For each object
			var contents = new StringBuilder();
			contents.Append("\r\n// ------------------------------ Find Object Data Result ------------------------------\r\n");

			var id = arguments[0];
			// With no transform, an empty second field keeps its place and means all types:
			// "finddata|X||Files" searches all types for section "Files".
			var type = SecurityObjectTypeUtil.FromString(arguments.Length < 2 || string.IsNullOrEmpty(arguments[1]) ? "All" : arguments[1]);
			var filter = new DataItem
			{
				Section = arguments.Length > 2 ? arguments[2] : "",
				Key = arguments.Length > 3 ? arguments[3] : "",
				Value = arguments.Length > 4 ? arguments[4] : ""
			};

			// Uses the role chosen by SetLookIn if any, else the service's own role, and walks
			// deep descendants including system objects.
			foreach (var descendent in (context.LookInRole ?? context.SecurityService.Role).GetAuthorities(id, type, EnumAttribute.Descendent | EnumAttribute.Deep | EnumAttribute.SysObject))
			{
				try
				{
					using (var obj = context.SecurityService.OpenObject(descendent.Id, descendent.Type, OpenAttribute.Read | OpenAttribute.Authority))
					{
						// Search for match
						CmdFindDataOnObject(obj, filter, contents);
					}
				}
				catch (TssOpenException)
				{
					// Ignore, just don't include in the list of findings
				}
			}

			return new ImportStatus
			{
				Code = 1,
				Command = "Status(1, -1, 'OK')",
				Output = contents.ToString()
			};
		}

		/// <summary>
		/// Applies the filter to one object's public data items and appends one WriteData line per
		/// match.
		/// </summary>
		private static void CmdFindDataOnObject(ISecurityObject obj, DataItem filter, StringBuilder output)
		{
			var dataItems = obj.GetDataItems("", "", ReadAttribute.Public);
			foreach (var dataItem in dataItems)
			{
				// An empty filter field matches anything; section and key must otherwise match
				// exactly, with case.
				if (filter.Section != "" && filter.Section != dataItem.Section)
				{
					// Wrong section
					continue;
				}

				if (filter.Key != "" && filter.Key != dataItem.Key)
				{
					// Wrong key
					continue;
				}

				// Value is a case-insensitive prefix match: a filter of "abc" matches "ABCdef".
				if (filter.Value != "" && !dataItem.Value.StartsWith(filter.Value, StringComparison.InvariantCultureIgnoreCase))
				{
					// Proper value not found, so we ignore
					continue;
				}

				// Everything matches, so we add the item to our list
				ExpandDataItem(dataItem);

				// Emitted with "*" as the context, so the output replays as public writes.
				output.AppendFormat("WriteData|{0}|{1}|*|*|{2}|{3}|{4}\r\n",
					obj.Id, SecurityObjectTypeUtil.ToString(obj.Type),
					dataItem.Section, dataItem.Key, dataItem.Value);
			}
		}

		/// <summary>
		/// Mirrors CmdAddAuthority, removing the authority link instead of adding it.
		/// </summary>
		private static ImportStatus CmdRemoveAuthority(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 3)
			{
				throw new ImportException("removeauthority", context.CurrentCommand);
			}

			var roleId = arguments[0];
			var objectId = arguments[1];
			var objectType = SecurityObjectTypeUtil.FromString(arguments[2]);

			var success = 0;
			using (var securityObj = context.SecurityService.OpenObject(roleId, SecurityObjectType.Role, OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
			using (var descendent = context.SecurityService.OpenObject(objectId, objectType, OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
			{
				if (securityObj.RemoveAuthority(descendent))
				{
					success = 1;
				}
			}

			return new ImportStatus
			{
				Code = success
			};
		}

		/// <summary>
		/// Mirrors CmdAddContainment, removing the containment link instead of adding it.
		/// </summary>
		private static ImportStatus CmdRemoveContainment(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 4)
			{
				throw new ImportException("removecontainment", context.CurrentCommand);
			}

			var parentId = arguments[0];
			var parentType = arguments[1];
			var childId = arguments[2];
			var childType = arguments[3];

			var success = 0;
			using (var securityObj = context.SecurityService.OpenObject(parentId, SecurityObjectTypeUtil.FromString(parentType), OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
			using (var descendent = context.SecurityService.OpenObject(childId, SecurityObjectTypeUtil.FromString(childType), OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
			{
				if (securityObj.RemoveContainment(descendent))
				{
					success = 1;
				}
			}

			return new ImportStatus
			{
				Code = success
			};
		}

		private static ImportStatus CmdLockServer(ImportContext context, params string[] arguments)
		{
			// The only accepted values are "0" to unlock and "1" to lock; anything else ends the
			// run with ImportException.
			if (arguments.Length < 1 || (arguments[0] != "0" && arguments[0] != "1"))
			{
				throw new ImportException("lockserver", context.CurrentCommand);
			}

			if (arguments[0] == "1")
			{
				context.SecurityService.LockServer();
			}
			else
			{
				context.SecurityService.UnlockServer();
			}

			return GetStatus(context.SecurityService);
		}

		/// <summary>
		/// Carries out a rename by building a new object and moving everything across, then
		/// deleting the old one. An exception part way leaves the new object in place and the old
		/// one undeleted, because the delete runs only after the using block.
		/// </summary>
		private static ImportStatus CmdRenameObject(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 3)
			{
				throw new ImportException("renameobject", context.CurrentCommand);
			}

			var id = arguments[0];
			var type = SecurityObjectTypeUtil.FromString(arguments[1]);
			var newId = arguments[2];

			// Same old and new id changes nothing and reports the service's current status.
			if (id == newId)
			{
				return GetStatus(context.SecurityService);
			}

			// Old object
			using (var securityObj = context.SecurityService.OpenObject(id, type, OpenAttribute.Read | OpenAttribute.Authority | OpenAttribute.Exclusive))
			// New object
			using (var newObj = context.SecurityService.CreateObject(newId, type))
			{
				// Containments
				foreach (var descendent in securityObj.GetContainments("", SecurityObjectType.All, EnumAttribute.Descendent))
				{
					// Objects contained in the old object are attached to the new one.
					AddContainment(context.SecurityService, newObj, descendent);
				}
				foreach (var ancestor in securityObj.GetContainments("", SecurityObjectType.All, EnumAttribute.Owner))
				{
					// Each object that contains the old object gets the new one added and the old
					// one removed.
					ReplaceContainment(context.SecurityService, ancestor, securityObj, newObj);
				}

				// Authorities
				foreach (var descendent in securityObj.GetAuthorities("", SecurityObjectType.All, EnumAttribute.Descendent))
				{
					AddAuthority(context.SecurityService, newObj, descendent);
				}
				foreach (var ancestor in securityObj.GetAuthorities("", SecurityObjectType.All, EnumAttribute.Owner))
				{
					ReplaceAuthority(context.SecurityService, ancestor, securityObj, newObj);
				}

				// Copy data.
				var readWriteFlags = new[]
				{
					new { ReadFlag = ReadAttribute.Global,      WriteFlag = WriteAttribute.Global },
					new { ReadFlag = ReadAttribute.Private,     WriteFlag = WriteAttribute.Private },
					new { ReadFlag = ReadAttribute.Public,      WriteFlag = WriteAttribute.Public },
					new { ReadFlag = ReadAttribute.Role,        WriteFlag = WriteAttribute.Role },
					new { ReadFlag = ReadAttribute.Workstation, WriteFlag = WriteAttribute.Workstation }
				};
				foreach (var readWriteFlag in readWriteFlags)
				{
					CopyData(securityObj, newObj, readWriteFlag.ReadFlag, readWriteFlag.WriteFlag);
				}
			}

			// Delete old object
			context.SecurityService.DeleteObject(id, type, DeleteAttribute.All);
			// The delete's own result is ignored; the code comes from the service status
			// afterwards.
			return GetStatus(context.SecurityService);
		}

		private static ImportStatus CmdSetCurrentDirectory(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 1)
			{
				throw new ImportException("setcurrentdirectory", context.CurrentCommand);
			}

			var path = arguments[0];
			// Changes the process-wide current directory, which Import's finally block puts back;
			// nested imports were already resolved at parse time and are not affected.
			Directory.SetCurrentDirectory(path);
			return new ImportStatus
			{
				Code = 1,
				Command = string.Format("SetCurrentDirectory('{0}')", path)
			};
		}

		private static ImportStatus CmdSetDomain(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 1)
			{
				throw new ImportException("setdomain", context.CurrentCommand);
			}

			// Used by the next Connect unless that command names its own domain after '@'.
			context.Domain = arguments[0];
			return new ImportStatus
			{
				Code = 1,
				Command = string.Format("SetDomain('{0}')", context.Domain)
			};
		}

		private static ImportStatus CmdSetLookIn(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 1)
			{
				throw new ImportException("setlookin", context.CurrentCommand);
			}

			var roleId = arguments[0];

			// Any earlier look-in role is closed first, so a failed open leaves none and FindData
			// falls back to the service's role.
			if (context.LookInRole != null)
			{
				context.LookInRole.Close();
				context.LookInRole = null;
			}

			var status = 1;
			try
			{
				context.LookInRole = context.SecurityService.OpenObject(roleId, SecurityObjectType.Role, OpenAttribute.Read | OpenAttribute.Authority);
			}
			catch (TssOpenException)
			{
				status = 0;
			}

			return new ImportStatus
			{
				Code = status,
				Command = string.Format("SetLookIn('{0}')", roleId)
			};
		}

		private static ImportStatus CmdSetServer(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 1)
			{
				throw new ImportException("setserver", context.CurrentCommand);
			}

			// Only stored; nothing happens until the next Connect reads it.
			context.Host = arguments[0];
			return new ImportStatus
			{
				Code = 1,
				Command = string.Format("SetServer('{0}')", context.Host)
			};
		}

		private static ImportStatus CmdWriteData(ImportContext context, string[] arguments, bool preserveExisting)
		{
			var oId = arguments[0];
			var oType = SecurityObjectTypeUtil.FromString(arguments[1]);
			var cId = arguments[2];
			var cType = arguments[3];
			var section = arguments[4];
			var key = arguments[5];
			var value = arguments[6];

			// Object ids longer than 32 characters end the run with ImportException.
			if (oId.Length > 32)
			{
				throw new ImportException("writedata - length of object id can not be > 32", context.CurrentCommand);
			}

			switch (cId)
			{
				case "*":
					using (var obj = context.SecurityService.OpenObject(oId, oType, OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
					{
						return WriteData(obj, section, key, value, WriteAttribute.Public, preserveExisting) ? new ImportStatus { Code = 1 } : new ImportStatus { Code = 0 };
					}

				case "@Role":
					using (var obj = context.SecurityService.OpenObject(oId, oType, OpenAttribute.Read | OpenAttribute.Write))
					{
						return WriteData(obj, section, key, value, WriteAttribute.Role, preserveExisting) ? new ImportStatus { Code = 1 } : new ImportStatus { Code = 0 };
					}

				case "@Workstation":
					using (var obj = context.SecurityService.OpenObject(oId, oType, OpenAttribute.Read | OpenAttribute.Write))
					{
						return WriteData(obj, section, key, value, WriteAttribute.Workstation, preserveExisting) ? new ImportStatus { Code = 1 } : new ImportStatus { Code = 0 };
					}

				case "@User":
					using (var obj = context.SecurityService.OpenObject(oId, oType, OpenAttribute.Read | OpenAttribute.Write))
					{
						return WriteData(obj, section, key, value, WriteAttribute.Private, preserveExisting) ? new ImportStatus { Code = 1 } : new ImportStatus { Code = 0 };
					}

				case "@Global":
					try
					{
						// If opening for read and write throws, the open is tried again with write
						// and authority.
						using (var obj = context.SecurityService.OpenObject(oId, oType, OpenAttribute.Read | OpenAttribute.Write))
						{
							return WriteData(obj, section, key, value, WriteAttribute.Global, preserveExisting) ? new ImportStatus { Code = 1 } : new ImportStatus { Code = 0 };
						}
					}
					catch (TssException)
					{
						using (var obj = context.SecurityService.OpenObject(oId, oType, OpenAttribute.Write | OpenAttribute.Authority))
						{
							return WriteData(obj, section, key, value, WriteAttribute.Global, preserveExisting) ? new ImportStatus { Code = 1 } : new ImportStatus { Code = 0 };
						}
					}

				case "@All":
					using (var obj = context.SecurityService.OpenObject(oId, oType, OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
					{
						// Attribute 0 also means GetCorrespondingReadFlags returns 0 when
						// writedataonce checks for an existing value.
						return WriteData(obj, section, key, value, 0, preserveExisting) ? new ImportStatus { Code = 1 } : new ImportStatus { Code = 0 };
					}

				default:
					var cObjType = SecurityObjectTypeUtil.FromString(cType);
					// Here the fourth argument is used as the context object's type; in the "@"
					// cases it is ignored.
					using (var obj = context.SecurityService.OpenObject(oId, oType, OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
					using (var contextObj = context.SecurityService.OpenObject(cId, cObjType, OpenAttribute.Write | OpenAttribute.Authority))
					{
						return WriteData(obj, section, key, value, contextObj, preserveExisting) ? new ImportStatus { Code = 1 } : new ImportStatus { Code = 0 };
					}
			}
		}

		/// <summary>
		/// Normalises WriteData arguments. Because empty fields are dropped first,
		/// "writedata|O|T|*|*|S||V" ends up with key "V" and an empty value.
		/// </summary>
		private static string[] TransformWriteData(string command, string[] argumentsIn)
		{
			// remove empty args
			var arguments = argumentsIn.Where(a => a.Length > 0).ToArray();

			// Format required : |<oId>|<oType>|<cId>|<cType>|<section>|<key>|<value>
			if (arguments.Length < 5)
			{
				throw new ImportException("writedata", command);
			}

			var section = arguments.Skip(4).FirstOrDefault() ?? string.Empty;
			var key = arguments.Skip(5).FirstOrDefault() ?? string.Empty;
			var value = arguments.Skip(6).FirstOrDefault() ?? string.Empty;

			// Only keys in a "files" section longer than 32 characters are shortened; the original
			// key is appended to the value after ";ln=" for ExpandDataItem to restore.
			if (section.Equals("files", StringComparison.InvariantCultureIgnoreCase) &&
				key.Length > 32)
			{
				value = string.Format("{0};ln={1}", value, key);
				var hashKey = Common.HashKey(key.ToUpperInvariant());
				var hashValue = string.Format("{0:X8}", hashKey);
				// The key keeps its first characters and ends in the hash as hex, padded to at
				// least 8 digits; a 40-character key with an 8-digit hash keeps 24 characters plus
				// the 8 digits, giving 32.
				key = string.Format("{0}{1}", key.Substring(0, 32 - hashValue.Length), hashValue);
			}

			// Arguments after the value are dropped.
			return new[] { arguments[0], arguments[1], arguments[2], arguments[3], arguments[4], key, value };
		}

		private static ImportStatus CmdWriteLog(ImportContext context, params string[] arguments)
		{
			if (arguments.Length < 2)
			{
				throw new ImportException("writelog", context.CurrentCommand);
			}

			var name = arguments[0];
			int type;
			// A non-numeric type is logged as 0.
			type = int.TryParse(arguments[1], out type) ? type : 0;

			context.SecurityService.WriteLog(name, type);
			return new ImportStatus
			{
				Code = 1,
				Command = string.Format("WriteLog('{0}', {1})", name, type)
			};
		}

		/// <summary>
		/// Used only for the BEGIN and END markers around imported files; the literal equals
		/// ImportStatus.DoNotDisplay.
		/// </summary>
		private static ImportStatus CmdEcho(ImportContext context, params string[] arguments)
		{
			return new ImportStatus
			{
                Code = 2147483647, /* Int32.MaxValue ; ImportStatus.DoNotDisplay */
                Output = arguments[0]

            };
		}

		#endregion
		#region Utility

		/// <summary>
		/// When preserveExisting is set and a value already exists in the matching read scope,
		/// nothing is written and the result is whether the stored value equals the new one;
		/// writedataonce therefore gives code 0 when a different value is present.
		/// </summary>
		private static bool WriteData(ISecurityObject obj, string section, string key, string value, WriteAttribute writeAttribute, bool preserveExisting)
		{
			if (preserveExisting)
			{
				var currentValue = obj.Read(section, key, null, GetCorrespondingReadFlags(writeAttribute));
				// The read default is null, so an existing empty string counts as present and
				// blocks the write.
				if (currentValue != null)
				{
					return value == currentValue;
				}
			}
			return obj.Write(section, key, value, writeAttribute);
		}

		/// <summary>
		/// Maps each write-scope bit to the read-scope bit of the same name; no bits set gives no
		/// bits.
		/// </summary>
		private static ReadAttribute GetCorrespondingReadFlags(WriteAttribute writeFlags)
		{
			ReadAttribute flags = 0;
			if (writeFlags.HasFlag(WriteAttribute.Global))
				flags |= ReadAttribute.Global;
			if (writeFlags.HasFlag(WriteAttribute.Private))
				flags |= ReadAttribute.Private;
			if (writeFlags.HasFlag(WriteAttribute.Public))
				flags |= ReadAttribute.Public;
			if (writeFlags.HasFlag(WriteAttribute.Role))
				flags |= ReadAttribute.Role;
			if (writeFlags.HasFlag(WriteAttribute.Workstation))
				flags |= ReadAttribute.Workstation;

			return flags;
		}

		/// <summary>
		/// Context-object version of the check above; here the read default is "" and an empty
		/// stored value counts as absent, so it is overwritten.
		/// </summary>
		private static bool WriteData(ISecurityObject obj, string section, string key, string value, ISecurityObject contextObj, bool preserveExisting)
		{
			if (preserveExisting)
			{
				var currentValue = obj.Read(section, key, "", contextObj);
				if (!string.IsNullOrEmpty(currentValue))
				{
					return (currentValue == value);
				}
			}

			return obj.Write(section, key, value, contextObj);
		}

		private static void AddAuthority(ISecurityService securityService, ISecurityObject newObj, ObjectInfo descendent)
		{
			// Opens the target with Authority only, since only the new object is changed.
			using (var descendentObj = securityService.OpenObject(descendent.Id, descendent.Type, OpenAttribute.Authority))
			{
				newObj.AddAuthority(descendentObj);
			}
		}

		private static void ReplaceAuthority(ISecurityService securityService, ObjectInfo ancestor, ISecurityObject oldObj, ISecurityObject newObj)
		{
			using (var ancestorObj = securityService.OpenObject(ancestor.Id, ancestor.Type, OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
			{
				// Adding before removing means that if the add throws, the old link is still in
				// place.
				ancestorObj.AddAuthority(newObj);
				ancestorObj.RemoveAuthority(oldObj);
			}
		}

		private static void AddContainment(ISecurityService securityService, ISecurityObject newObj, ObjectInfo descendent)
		{
			using (var descendentObj = securityService.OpenObject(descendent.Id, descendent.Type, OpenAttribute.Authority))
			{
				newObj.AddContainment(descendentObj);
			}
		}

		private static void ReplaceContainment(ISecurityService securityService, ObjectInfo ancestor, ISecurityObject oldObj, ISecurityObject newObj)
		{
			using (var ancestorObj = securityService.OpenObject(ancestor.Id, ancestor.Type, OpenAttribute.Read | OpenAttribute.Write | OpenAttribute.Authority))
			{
				// Same order as ReplaceAuthority: the new containment is added before the old one
				// is removed.
				ancestorObj.AddContainment(newObj);
				ancestorObj.RemoveContainment(oldObj);
			}
		}

		private static void CopyData(ISecurityObject obj, ISecurityObject newObj, ReadAttribute readFlag, WriteAttribute writeFlag)
		{
			foreach (var dataItem in obj.GetDataItems(string.Empty, string.Empty, readFlag))
			{
				// Items keyed "DUID" are never copied, in any scope.
				if (dataItem.Key != "DUID")
				{
					newObj.Write(dataItem.Section, dataItem.Key, dataItem.Value, writeFlag);
				}
			}
		}

		private static ImportStatus GetStatus(ISecurityService securityService)
		{
			return Map(securityService.Status);
		}

		private static ImportStatus Map(Status status)
		{
			// Negative service codes are reported as their absolute value, as in Import's
			// exception path.
			return new ImportStatus
			{
				Code = Math.Abs(status.Code),
				Description = status.Description
			};
		}

		/// <summary>
		/// Reverses TransformWriteData for "files" items by splitting at the first ";ln=": value
		/// "abc;ln=LONGKEY" becomes key "LONGKEY" and value "abc". It changes the given item and
		/// returns it.
		/// </summary>
		private static DataItem ExpandDataItem(DataItem dataItem)
		{
			if (dataItem.Section.Equals("files", StringComparison.InvariantCultureIgnoreCase))
			{
				var index = dataItem.Value.IndexOf(";ln=", StringComparison.InvariantCulture);
				if (index != -1)
				{
					dataItem.Key = dataItem.Value.Substring(index + 4);
					dataItem.Value = dataItem.Value.Substring(0, index);
				}
			}

			return dataItem;
		}

		#endregion
		#region Command Delegates and Data

		/// <summary>
		/// Table entry binding a command name to its handler, its optional argument transform and
		/// whether it needs a connection.
		/// </summary>
		private class FuncAndTransform
		{
			public ImportCommandFunc Func { get; set; }

			public ImportArgumentFunc Transform { get; set; }

			public bool IsConnectionRequired { get; set; }

			public FuncAndTransform()
			{
				// Defaults to needing a connection; the table turns it off only for connect,
				// displaystatus, setcurrentdirectory, setdomain and setserver.
				IsConnectionRequired = true;
			}
		}

		/// <summary>
		/// A transform gets the whole line for error messages and returns the argument array the
		/// handler will see.
		/// </summary>
		private delegate string[] ImportArgumentFunc(string command, string[] arguments);
		public delegate ImportStatus ImportCommandFunc(ImportContext context, string[] arguments);
		/// <summary>
		/// Words that CmdBrowseObject treats as options rather than an object id when they appear
		/// third.
		/// </summary>
		private static readonly string[] BrowseObjectOptions = new[] { "all", "owner", "expand", "imp", "script" };

		/// <summary>
		/// Keys are lowercase to match the ToLowerInvariant name Parse looks up; the default
		/// comparer is case-sensitive.
		/// </summary>
		private static readonly Dictionary<string, FuncAndTransform> StringToCommand = new Dictionary<string, FuncAndTransform> {
				{"activaterole",       new FuncAndTransform {Func = CmdActivateRole,       Transform=TransformEmpty}},
				{"addauthority",       new FuncAndTransform {Func = CmdAddAuthority,       Transform=TransformEmpty}},
				{"addcontainment",     new FuncAndTransform {Func = CmdAddContainment,     Transform=TransformEmpty}},
				{"browseobject",       new FuncAndTransform {Func = CmdBrowseObject,       Transform=TransformEmpty}},
				{"cloneobject",        new FuncAndTransform {Func = CmdCloneObject,        Transform=TransformEmpty}},
				{"compressserver",     new FuncAndTransform {Func = CmdCompressServer,     Transform=TransformEmpty}},
				{"connect",            new FuncAndTransform {Func = CmdConnect,            Transform=null,
														     IsConnectionRequired = false}},
				{"createobject",       new FuncAndTransform {Func = CmdCreateObject,       Transform=TransformEmpty}},
				{"deletelog",          new FuncAndTransform {Func = CmdDeleteLog,          Transform=TransformEmpty}},
				{"deleteobject",       new FuncAndTransform {Func = CmdDeleteObject,       Transform=TransformEmpty}},
				{"disconnect",         new FuncAndTransform {Func = CmdDisconnect,         Transform=TransformEmpty}},
				{"displaystatus",      new FuncAndTransform {Func = CmdDisplayStatus,      Transform=TransformEmpty, 
														     IsConnectionRequired = false}},
				{"enumlog",            new FuncAndTransform {Func = CmdEnumLog,            Transform=TransformEmpty}},
				{"finddata",           new FuncAndTransform {Func = CmdFindData,           Transform=null}},
				{"lockserver",         new FuncAndTransform {Func = CmdLockServer,         Transform=TransformEmpty}},
				{"renameobject",       new FuncAndTransform {Func = CmdRenameObject,       Transform=TransformEmpty}},
				{"removeauthority",    new FuncAndTransform {Func = CmdRemoveAuthority,    Transform=TransformEmpty}},
				{"removecontainment",  new FuncAndTransform {Func = CmdRemoveContainment,  Transform=TransformEmpty}},
				{"setcurrentdirectory",new FuncAndTransform {Func = CmdSetCurrentDirectory,Transform=TransformEmpty,
														     IsConnectionRequired = false}},
				{"setdomain",          new FuncAndTransform {Func = CmdSetDomain,          Transform=TransformEmpty,
														     IsConnectionRequired = false}},
				{"setlookin",          new FuncAndTransform {Func = CmdSetLookIn,          Transform=null}},
				{"setserver",          new FuncAndTransform {Func = CmdSetServer,          Transform=TransformEmpty,
														     IsConnectionRequired = false}},
				{"writedata",          new FuncAndTransform {Func = (c,a)=>CmdWriteData(c, a, false),         Transform=TransformWriteData}},
				{"writedataonce",      new FuncAndTransform {Func = (c,a)=>CmdWriteData(c, a, true),          Transform=TransformWriteData}},
				{"writelog",           new FuncAndTransform {Func = CmdWriteLog,           Transform=TransformEmpty}},
			};
		#endregion
        /// <summary>
        /// Encoding name used for the top-level and nested files when no encoding is given.
        /// </summary>
        const string DefaultEncoding = "LATIN1";
        /// <summary>
        /// Section and key that CmdCloneObject writes to copy one object into another.
        /// </summary>
        const string SysSection = "%SYS%";
        const string SysKeyClone = "Clone";


		#region Import Context

		/// <summary>
		/// Used to maintain context while import commands.
		/// </summary>
		public class ImportContext
		{
			/// <summary>
			/// The security service.
			/// </summary>
			public ISecurityService SecurityService { get; set; }

			/// <summary>
			/// Whether the security service needs to be closed by import.
			/// </summary>
			public bool CloseSecurityService { get; set; }

			/// <summary>
			/// Whether connected to the security service.
			/// </summary>
			public bool IsConnected { get; set; }

			/// <summary>
			/// The command currently being run.
			/// </summary>
			public string CurrentCommand { get; set; }

			/// <summary>
			/// The domain used when connecting.
			/// </summary>
			public string Domain { get; set; }

			/// <summary>
			/// The server host, optionally with a port.
			/// </summary>
			public string Host { get; set; }

			/// <summary>
			/// The role used for searching, if set.
			/// </summary>
			public PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject LookInRole { get; set; }

			/// <summary>
			/// The working directory when the import started.
			/// </summary>
			public string WorkingDirectory { get; private set; }

			/// <summary>
			/// Construct a import context over a security service object.
			/// </summary>
			/// <param name="securityService">The security service, or null if not connected.</param>
			public ImportContext(ISecurityService securityService)
			{
				// A caller-supplied service counts as connected but not owned, since
				// CloseSecurityService stays false and Close will not close it.
				SecurityService = securityService;
				IsConnected = (securityService != null);

				// Empty rather than null, so Connect formats its text without a domain; Host is
				// left null until SetServer.
				Domain = string.Empty;
				// Captured when the context is built, so Import can restore it however many
				// SetCurrentDirectory commands ran.
				WorkingDirectory = Directory.GetCurrentDirectory();
			}

			/// <summary>
			/// Close everything down.
			/// </summary>
			public void Close()
			{
				// Can be called more than once: each part is released once and then cleared.
				if (LookInRole != null)
				{
					LookInRole.Close();
					LookInRole = null;
				}

				if (CloseSecurityService)
				{
					// Only a service opened by Connect is closed and dropped; a caller's service
					// stays referenced, so DisplayStatus can still report its status.
					SecurityService.Close();
					SecurityService = null;
					CloseSecurityService = false;
				}

				IsConnected = false;
			}
		}

		#endregion

		#region Import commands

		/// <summary>
		/// Represents a set of Import commands.
		/// </summary>
		public class ImportCommands
		{
			/// <summary>
			/// The import commands.
			/// </summary>
			public List<ImportCommand> Commands { get; private set; }

			/// <summary>
			/// Construct an empty set of import commands.
			/// </summary>
			public ImportCommands()
			{
				// Parse appends to this one list, including commands from nested imports, so the
				// set is always flat.
				Commands = new List<ImportCommand>();
			}

			/// <summary>
			/// Whether there is connection information in this set of import commands.
			/// </summary>
			public bool HaveConnectionInformation
			{
				// Also true when the Connect came from a nested imported file, since those
				// commands are in the same list.
				get { return Commands.Any(c => c.Func == CmdConnect); }
			}
		}

		/// <summary>
		/// Represents a single import command.
		/// </summary>
		public class ImportCommand
		{
			/// <summary>
			/// Arguments.
			/// </summary>
			public string[] Arguments { get; set; }

			/// <summary>
			/// The command.
			/// </summary>
			public string Command { get; set; }

			/// <summary>
			/// Function.
			/// </summary>
			public ImportCommandFunc Func { get; set; }

			/// <summary>
			/// If the command is valid.
			/// </summary>
			public bool IsValid { get; set; }

			/// <summary>
			/// Extra to allow it to be overwritten, 
			///  some commands (ex: SetDomain('Test'))they don't require connection).
			/// </summary>
			public bool IsConnectionRequired { get; set; }

			/// <summary>
			/// Construct an import command
			/// </summary>
			public ImportCommand()
			{
				// Commands start valid and needing a connection; placeholders for unknown commands
				// and missing files set IsValid to false.
				IsValid = true;
				IsConnectionRequired = true;
			}
		}

		#endregion

		#region Import Status
		/// <summary>
		/// Returns the status of the import of a command.
		/// </summary>
		public class ImportStatus : Status
		{
			/// <summary>
			/// Value to use to indicate to the client they should not display output from this command.
			/// </summary>
			public const int DoNotDisplay = Int32.MaxValue;

			/// <summary>
			/// Output from the command
			/// </summary>
			public string Output { get; set; }
		}
		#endregion
	}
}
