/*
 * Runs text scripts of pipe-separated statements against configuration domains, meta keys and user
 * application data, and reports the outcome of each item. Import calls Parse, which reads every
 * line, joins continuation lines onto multi-line value statements, runs domain and user-data
 * operations at once, and queues value and meta key changes into the change sets of an
 * ImportResult. Import then saves meta keys, then system values, then the main domain set for each
 * resolved target domain, then each set collected under SetDomain, and finally tallies operation
 * results. Each queued item gets an AssociatedData entry in the same order, and the save methods
 * pair the two by index to label log lines with their verb.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common.Configuration;
using configurationValue = PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using ItemState = PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ItemState;
using ItemResult = PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ItemResult;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ImportCriteria = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ImportCriteria;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Holds per-run parse state in instance fields that Parse resets, so one instance should run
	/// one import at a time. Registered parameters and the list of meta key lines already seen are
	/// never reset and carry over to later imports on the same instance.
	/// </summary>
	public class CommandProcessor : ICommandProcessor
	{
		/// <summary>
		/// Counters and the pending change set for one domain chosen with SetDomain. Import saves
		/// these separately from the main domain set.
		/// </summary>
		public class ValueResult
		{
			public int ValueSuccess;
			public int ValueFailure;
			public StateList<configurationValue> ValueChangeSet = new StateList<configurationValue>();
		}
		/// <summary>
		/// Aggregates everything one import or validation produced. Value counters are split by
		/// target, with system values, main domain values and per-SetDomain results each counted
		/// separately. Details collects the text log whether or not the run is silent.
		/// </summary>
		public class ImportResult
		{
			public int DomainValueSuccess;
			public int DomainValueFailure;
			public int SystemValueSuccess;
			public int SystemValueFailure;
			public int MetaSuccess;
			public int MetaFailure;
			public int OperationSuccess;
			public int OperationFailures;

			/// <summary>
			/// Set when a script uses any Domain or System specific value verb. It decides whether
			/// a plain value script aimed at the system domain is moved to the system set or
			/// rejected.
			/// </summary>
			public bool UseOfNewValuesVerbs;

			/// <summary>
			/// Sums all three value targets. For example, 3 domain successes, 2 system successes
			/// and a SetDomain result with 4 gives 9.
			/// </summary>
			public int ValueSuccess
			{
				get
				{
					int CurrentDomainValueSuccess = 0;
					foreach (KeyValuePair<string, ValueResult> item in this.CurrentDomainResults)
						CurrentDomainValueSuccess += item.Value.ValueSuccess;
					return this.DomainValueSuccess + this.SystemValueSuccess + CurrentDomainValueSuccess;
				}
			}

			public int ValueFailure
			{
				get
				{
					int CurrentDomainValueFailure = 0;
					foreach (KeyValuePair<string, ValueResult> item in this.CurrentDomainResults)
						CurrentDomainValueFailure += item.Value.ValueFailure;
					return this.DomainValueFailure + this.SystemValueFailure + CurrentDomainValueFailure;
				}
			}
			public List<string> Details = new List<string>();

			/// <summary>
			/// Import replaces these sets with the ones returned by each save, so after saving they
			/// hold the saved items with their results rather than the parsed input.
			/// </summary>
			public StateList<configurationValue> DomainValueChangeSet = new StateList<configurationValue>();
			public StateList<configurationValue> SystemValueChangeSet = new StateList<configurationValue>();
			public StateList<MetaKey> MetaChangeSet = new StateList<MetaKey>();
			public List<MetaServiceResult> OperationResult = new List<MetaServiceResult>();

			/// <summary>
			/// Keyed by the domain id given to SetDomain. Entries are created on first use by
			/// GetValueChangeSet.
			/// </summary>
			public Dictionary<string, ValueResult> CurrentDomainResults = new Dictionary<string, ValueResult>();
		}

		/// <summary>
		/// Script verbs are matched to these names with a case-sensitive Enum.Parse, so the first
		/// field of a statement must spell a member exactly, apart from surrounding spaces.
		/// </summary>
		private enum Verbs
		{
			CreateDomain,
			DeleteDomain,
			RenameDomain,
			SetDomain,
			AddValue,
			AddDomainValue,
			AddSystemValue,
			AddValueOnce,
			AddDomainValueOnce,
			AddSystemValueOnce,
			SetValueState,
			SetDomainValueState,
			SetSystemValueState,
			RemoveValue,
			RemoveDomainValue,
			RemoveSystemValue,
			AddMetaKey,
			RemoveMetaKey,
			RenameMetaKey,
			OpenValue, // Sames as AddValueOnce
			RemoveApplication,
			RemoveApplicationKey,
			RemoveUser,
			RemoveUserApplication,
			RemoveUserKey,
			RemoveUserKeyApplication,
			RenameApplication,
			CopyValue,
			CopyDomainValue,
			CopySystemValue
		}

		/// <summary>
		/// One entry per queued change-set item, in queue order. The save methods read the verb and
		/// obsolete flag from it for logging and for the RemoveValue rule. ChangeSet is compared by
		/// reference to tell which set the item was queued into.
		/// </summary>
		private class AssociatedData
		{
			private Verbs associateVerb;
			public Verbs AssociateVerb
			{
				get { return this.associateVerb; }
				set { this.associateVerb = value; }
			}

			private bool obsoleteVerb;
			public bool ObsoleteVerb
			{
				get { return this.obsoleteVerb; }
				set { this.obsoleteVerb = value; }
			}

			private StateList<configurationValue> changeSet;
			public StateList<configurationValue> ChangeSet
			{
				get { return this.changeSet; }
				set { this.changeSet = value; }
			}
		}

		/// <summary>
		/// Empty means no SetDomain is active, and Domain value verbs then fall back to the main
		/// domain set.
		/// </summary>
		string m_currentDomain;
		bool m_useOfObsoleteVerb;

		/// <summary>
		/// Filled in parallel with the value change sets. Entry n must describe the nth item of its
		/// set, or the verb labels and failure rules shift onto the wrong items.
		/// </summary>
		List<AssociatedData> m_valueAssociatedData;
		/// <summary>
		/// Parallel to MetaChangeSet items in the same way. These entries carry no ChangeSet.
		/// </summary>
		List<AssociatedData> m_metaAssociatedData;

		Dictionary<string, string> Parameters { get; set; }
		/// <summary>
		/// Records every AddMetaKey and RemoveMetaKey line read. A later line identical to one
		/// recorded here, in this import or a later one on the same instance, is dropped before
		/// parsing.
		/// </summary>
		List<string> metaKeyList = new List<string>();
		/// <summary>
		/// Sentinel domain id compared by exact string equality. VerifyDomain expands it to every
		/// domain, and OnCopyValue skips copying when it is the target.
		/// </summary>
		string MacroAllDomains = "@AllDomains";

		private ExecutionContext _executionContext;

		public CommandProcessor(ExecutionContext executionContext)
		{
			_executionContext = executionContext;
			Parameters = new Dictionary<string, string>();
		}

		public ExecutionContext ExecutionContext
		{
			get { return _executionContext; }
		}

		/// <summary>
		/// Parameter keys must be bracketed, such as "[Server]". AddValue replaces these keys
		/// inside value text.
		/// </summary>
		private bool ValidParameter(KeyValuePair<string, string> kvp)
		{
			return kvp.Key.StartsWith("[") && kvp.Key.EndsWith("]");
		}

		[Obsolete("Use OperationalWS instead")]
		public MetaServiceResult Install()
		{
			ServiceManager sm = new ServiceManager(this.ExecutionContext);
			return sm.Install();
		}

		public MetaServiceResult Update()
		{
			ServiceManager sm = new ServiceManager(this.ExecutionContext);
			return sm.Update();
		}

		/// <summary>
		/// Delegates straight to DomainManager. The result comes back unchanged, and no
		/// ImportResult is involved.
		/// </summary>
		public MetaServiceResult CreateDomain(string domain, string domainName, string domainDescription, string cssDomain, string defaultCulture)
		{
			DomainManager domainManager = new DomainManager(this.ExecutionContext);

			return domainManager.CreateDomain(domain, domainName, domainDescription, cssDomain, defaultCulture);
		}

		public MetaServiceResult DeleteDomain(string domainId)
		{
			DomainManager domainManager = new DomainManager(this.ExecutionContext);

			return domainManager.DeleteDomain(domainId);
		}

		/// <summary>
		/// Only redirects later Domain value verbs within the current Parse. Parse clears the
		/// current domain when it starts, so a call made before Import has no effect on that
		/// import.
		/// </summary>
		public MetaServiceResult SetDomain(string domainId)
		{
			m_currentDomain = domainId;
			return new MetaServiceResult() { Code = MetaServiceResultCode.Success };
		}

		public MetaServiceResult RenameDomain(string domainId, string domainName, string domainDescription, string cssDomain)
		{
			DomainManager domainManager = new DomainManager(this.ExecutionContext);

			return domainManager.RenameDomain(domainId, domainName, domainDescription, cssDomain);
		}

		public MetaServiceResult RenameDomainId(string oldDomainId, string newDomainId)
		{
			DomainManager domainManager = new DomainManager(this.ExecutionContext);

			return domainManager.RenameDomainId(oldDomainId, newDomainId);
		}

		/// <summary>
		/// Prefixes the result text with the verb and the remaining fields. For example,
		/// {"CreateDomain","css","D1"} turns text T into " | Verb: CreateDomain | Statement(s):
		/// (css, D1) | T".
		/// </summary>
		private MetaServiceResult WithStatement(MetaServiceResult result, string[] statement)
		{
			StringBuilder sb = new StringBuilder();

			if (statement.Length > 0)
			{
				sb.Append(" | Verb: " + statement[0]);
				sb.Append(" | Statement(s): (");

				for (int i = 1; i < statement.Length; i++)
				{
					sb.Append(statement[i]);
					if (i + 1 != statement.Length)
						sb.Append(", ");
					else
						sb.Append(")");
				}
			}

			result.Text = sb.ToString() + " | " + result.Text;
			return result;
		}

		/// <summary>
		/// Takes a comma-separated list of codes and uses the part after the first '-' of each to
		/// look up "Common.ErrorCodes.MSR.&lt;part&gt;.ErrorText". For example, "X-12" reads
		/// "Common.ErrorCodes.MSR.12.ErrorText". Any exception, such as a code without '-', a
		/// repeated code or an unavailable reader, ends the loop and returns the entries gathered
		/// so far.
		/// </summary>
		public Dictionary<string, string> GetErrorDescription(string errorCode)
		{
			Dictionary<string, string> retVal = new Dictionary<string, string>();

			string[] errors = errorCode.Split(',');

			try
			{
				ConfigurationReader reader = ConfigurationManager.GetReader("*");
				foreach (string e in errors)
				{
					retVal.Add(e, reader.ReadString("Common.ErrorCodes.MSR." + e.Split('-')[1] + ".ErrorText"));
				}
			}
			catch
			{
				// Unable to find meta configuration, ignore   
			}

			return retVal;
		}

		public void AddParameter(string key, string value)
		{
			AddParameter(new KeyValuePair<string, string>(key, value));
		}

		public void AddParameters(Dictionary<string, string> parameters)
		{
			foreach (KeyValuePair<string, string> kvp in parameters)
				AddParameter(kvp);
		}

		/// <summary>
		/// Throws InvalidKeyException for unbracketed keys. Dictionary.Add throws when the same key
		/// is registered twice.
		/// </summary>
		private void AddParameter(KeyValuePair<string, string> kvp)
		{
			if (!this.ValidParameter(kvp))
				throw new InvalidKeyException(string.Format("Invalid format for parameter, key: {0}, value: {1}", kvp.Key, kvp.Value));

			this.Parameters.Add(kvp.Key, kvp.Value);
		}

		public ImportResult ImportAllDomains(string metaFileName)
		{
			return Import(MacroAllDomains, metaFileName);
		}

		public ImportResult ImportAllDomains(TextReader reader)
		{
			return Import(MacroAllDomains, reader);
		}

		public ImportResult ImportDomains(string domainIds, TextReader reader)
		{
			return Import(domainIds, reader);
		}

		public ImportResult ImportDomains(string domainIds, string metaFileName)
		{
			return Import(domainIds, metaFileName);
		}

		public ImportResult Import(string domainId, string metaFileName)
		{
			// Reads the file with Encoding.Default, which depends on the platform, so scripts with
			// non-ASCII text must match that encoding.
			using (StreamReader reader = new StreamReader(metaFileName, Encoding.Default))
			{
				return Import(domainId, reader);
			}
		}

		/// <summary>
		/// Despite its name, this does more than parse: domain operations and user-data removals
		/// run against the services while lines are read, and only value and meta key changes are
		/// queued. An unknown verb makes Enum.Parse throw and stops the whole parse.
		/// </summary>
		public ImportResult Parse(string domainId, TextReader reader)
		{
			ImportResult result = new ImportResult();

			// Reset here so that results and associated data from an earlier run on this instance
			// do not leak into this one.
			m_useOfObsoleteVerb = false;
			m_valueAssociatedData = new List<AssociatedData>();
			m_metaAssociatedData = new List<AssociatedData>();

			m_currentDomain = string.Empty; // No current domain

			List<string> metaFile = AddToMetaFile(reader);

			for (int i = 0; i < metaFile.Count; i++)
			{
				string[] statement = metaFile[i].Split('|');

				if (statement.Length != 0)
				{
					// A comment marker must start in the first column, because "//" is checked
					// before trimming. An indented comment reaches Enum.Parse and throws.
					if (statement[0].StartsWith("//") || string.IsNullOrEmpty(statement[0].Trim())) { /* comment */ continue; }
					Verbs verb = (Verbs)Enum.Parse(typeof(Verbs), statement[0].Trim());
					if (verb == Verbs.AddValue || verb == Verbs.AddDomainValue || verb == Verbs.AddSystemValue)
					{
						// Appends following continuation lines to the last field and moves i
						// forward. The statement array is changed in place before the switch uses
						// it.
						ParseMultilineStatement(ref i, metaFile, statement);
					}
					Verbs[] verbs = new Verbs[] { Verbs.AddDomainValue, Verbs.AddDomainValueOnce, Verbs.AddSystemValue, Verbs.AddSystemValueOnce,
					Verbs.CopyDomainValue, Verbs.CopySystemValue, Verbs.RemoveDomainValue};
					// Once any new verb appears, the flag stays set for the rest of the script.
					result.UseOfNewValuesVerbs = result.UseOfNewValuesVerbs || verbs.Contains(verb);

					switch (verb)
					{
						case Verbs.CreateDomain: result.OperationResult.Add(WithStatement(OnCreateDomain(statement), statement)); continue;
						case Verbs.DeleteDomain: result.OperationResult.Add(WithStatement(OnDeleteDomain(statement), statement)); continue;
						case Verbs.SetDomain: result.OperationResult.Add(WithStatement(OnSetDomain(statement), statement)); continue;
						case Verbs.AddValue: OnAddValue(result.DomainValueChangeSet, statement); continue;
						case Verbs.AddValueOnce: OnAddValueOnce(result.DomainValueChangeSet, statement); continue;
						// Domain-specific verbs go through GetValueChangeSet, which picks the
						// SetDomain set when one is active. The plain verbs always use the main
						// domain set.
						case Verbs.AddDomainValueOnce: OnAddValueOnce(this.GetValueChangeSet(result), statement); continue;
						case Verbs.AddDomainValue: OnAddValue(this.GetValueChangeSet(result), statement); continue;
						case Verbs.AddSystemValueOnce: OnAddValueOnce(result.SystemValueChangeSet, statement); continue;
						case Verbs.AddSystemValue: OnAddValue(result.SystemValueChangeSet, statement); continue;
						case Verbs.OpenValue: OnOpenValue(result.DomainValueChangeSet, statement); continue;
						case Verbs.SetValueState: OnSetValueState(result.DomainValueChangeSet, statement); continue;
						case Verbs.SetDomainValueState: OnSetValueState(this.GetValueChangeSet(result), statement); continue;
						case Verbs.SetSystemValueState: OnSetValueState(result.SystemValueChangeSet, statement); continue;
						case Verbs.RemoveValue: OnRemoveValue(result.DomainValueChangeSet, statement); continue;
						case Verbs.RemoveDomainValue: OnRemoveValue(this.GetValueChangeSet(result), statement); continue;
						case Verbs.RemoveSystemValue: OnRemoveValue(result.SystemValueChangeSet, statement); continue;
						// CopyValue and CopyDomainValue read source values from the import's
						// domain id and queue the copies into the main domain set.
						case Verbs.CopyValue: this.OnCopyValue(result.DomainValueChangeSet, domainId, statement); continue;
						case Verbs.CopyDomainValue: this.OnCopyValue(result.DomainValueChangeSet, domainId, statement); continue;
						// Reads the source values from the system domain and queues the copies
						// into the system set.
						case Verbs.CopySystemValue: this.OnCopyValue(result.SystemValueChangeSet, ConfigurationManager.SystemDomain.DomainId, statement); continue;
						case Verbs.AddMetaKey: OnAddMetaKey(result.MetaChangeSet, statement); continue;
						case Verbs.RemoveMetaKey: OnRemoveMetaKey(result.MetaChangeSet, statement); continue;
						// The import's domain id is passed through unchanged, so "@AllDomains" or
						// a comma list reaches the user configuration manager as text.
						case Verbs.RemoveApplication: result.OperationResult.Add(WithStatement(this.RemoveApplication(domainId, statement), statement)); continue;
						case Verbs.RemoveApplicationKey: result.OperationResult.Add(WithStatement(this.RemoveKeyApplication(domainId, statement), statement)); continue;
						case Verbs.RemoveUser: result.OperationResult.Add(WithStatement(this.RemoveUser(domainId, statement), statement)); continue;
						case Verbs.RemoveUserApplication: result.OperationResult.Add(WithStatement(this.RemoveUserApplication(domainId, statement), statement)); continue;
						case Verbs.RemoveUserKey: result.OperationResult.Add(WithStatement(this.RemoveUserKey(domainId, statement), statement)); continue;
						case Verbs.RemoveUserKeyApplication: result.OperationResult.Add(WithStatement(this.RemoveUserKeyApplication(domainId, statement), statement)); continue;
						case Verbs.RenameApplication: result.OperationResult.Add(WithStatement(this.RenameApplication(domainId, statement), statement)); continue;
						default: continue;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Lazily creates the ValueResult for the current SetDomain id and returns its change set.
		/// For example, after "SetDomain|D1" two AddDomainValue lines both land in
		/// CurrentDomainResults["D1"].
		/// </summary>
		private StateList<configurationValue> GetValueChangeSet(ImportResult result)
		{
			if (!string.IsNullOrEmpty(this.m_currentDomain))
			{
				ValueResult currentDomainResult = null;
				if (!result.CurrentDomainResults.TryGetValue(this.m_currentDomain, out currentDomainResult))
				{
					currentDomainResult = new ValueResult();
					result.CurrentDomainResults[this.m_currentDomain] = currentDomainResult;
				}
				return currentDomainResult.ValueChangeSet;
			}
			return result.DomainValueChangeSet;
		}

		/// <summary>
		/// Order matters: meta keys are saved before any values, system values before domain
		/// values, and per-SetDomain sets last. The summary and console output are built only when
		/// no domain check fails, because those failures return early.
		/// </summary>
		public ImportResult Import(string domainId, TextReader reader, bool silent = false)
		{
			ImportResult result = this.Parse(domainId, reader);

			// Keeps the parsed set, because SaveMetaKeyValues replaces result.DomainValueChangeSet
			// with the saved copy for each domain.
			StateList<configurationValue> domainValueChangeSet = result.DomainValueChangeSet;

			if (result.MetaChangeSet.RawList.Count > 0)
				this.SaveMetaKeys(result, silent);

			// A script using only the plain verbs and aimed at the system domain is treated as
			// system values.
			if (!result.UseOfNewValuesVerbs && domainId == ConfigurationManager.SystemDomain.DomainId)
				this.MoveDomainChangeSetToSystemDomain(result);

			if (result.SystemValueChangeSet.RawList.Count > 0)
				this.SaveMetaKeyValues(result, ConfigurationManager.SystemDomain, silent);

			if (result.DomainValueChangeSet.RawList.Count > 0)
			{
				// New domain verbs aimed at the system domain are not saved. Every queued domain
				// item is marked failed instead.
				if (result.UseOfNewValuesVerbs && domainId == ConfigurationManager.SystemDomain.DomainId)
				{
					this.SetDomainChangeSetErrors(result, silent);
				}
				else
				{
					List<ConfigurationDomain> domains = new List<ConfigurationDomain>();
					// When no target domain resolves, the result returns here without operation
					// tallies or console summary.
					if (!this.VerifyDomain(domainId, domains, result))
						return result;
					foreach (ConfigurationDomain domain in domains)
					{
						// Restores the parsed set before each domain. The associated data still
						// point to this object, so the FindAll inside the save only matches it,
						// and each domain receives the original items rather than the previous
						// domain's results.
						result.DomainValueChangeSet = domainValueChangeSet;
						this.SaveMetaKeyValues(result, domain, silent);
					}
				}
			}

			foreach (var currentDomainValueChange in result.CurrentDomainResults)
			{
				List<ConfigurationDomain> domains = new List<ConfigurationDomain>();
				if (!this.VerifyDomain(currentDomainValueChange.Key, domains, result))
					return result;
				// SetDomain ids are single ids, so only the first resolved domain is used.
				this.SaveMetaKeyValues(currentDomainValueChange.Value, domains[0], result, silent);
			}

			ProcessImportResult(result, silent);
			if (!silent) WriteResultsOnConsole(result);

			// The flag is set by the save methods, so obsolete verbs are reported only when their
			// items were actually saved.
			if (m_useOfObsoleteVerb)
			{
				AddResultDetails(result, "", silent);
				AddResultDetails(result, "Warning! Script contained one or more obsolete verbs. See documentation for which verbs to use.", silent);
				if (!silent)
				{
					Console.WriteLine();
					Console.WriteLine("Warning! Script contained one or more obsolete verbs. See documentation for which verbs to use.");
				}
			}

			return result;
		}

		/// <summary>
		/// Joins lines after a multi-line value statement onto its last field, each with a leading
		/// space. It stops at a blank line, a line starting with "//", or a line whose first field
		/// parses as a verb.
		/// </summary>
		private void ParseMultilineStatement(ref int i, List<string> metaFile, string[] statement)
		{
			StringBuilder sb = new StringBuilder();
			int j = 0;
			for (j = i + 1; j < metaFile.Count; j++)
			{
				string nextStatement = metaFile[j];
				if (string.IsNullOrEmpty(nextStatement) || nextStatement.StartsWith("//"))
				{
					break;
				}
				try
				{
					// Enum.Parse also accepts numeric text, so a continuation line whose first
					// field is a number also ends the block.
					Verbs verbMatch = (Verbs)Enum.Parse(typeof(Verbs), nextStatement.Split('|')[0].Trim());
				}
				catch { sb.Append(" " + nextStatement); continue; }
				break; // Verb found, exit loop
			}
			// Pipes inside continuation lines stay as literal text. For example, "AddValue|*|K|a"
			// followed by "b|c" yields the last field "a b|c".
			statement[statement.Length - 1] += sb.ToString();
			// Leaves i on the last consumed line, so the caller's i++ reaches the line that ended
			// the block, and that line is handled normally.
			i = j - 1;
		}

		/// <summary>
		/// Fills domains and returns true when at least one id resolves. Unknown ids are logged
		/// with a list of every domain, and a note always goes to the console.
		/// </summary>
		private bool VerifyDomain(string domainId, List<ConfigurationDomain> domains, ImportResult result, bool silent = false)
		{
			bool domainsExist = false;
			if (domainId == this.MacroAllDomains)
			{
				foreach (ConfigurationDomain d in ConfigurationManager.ListDomains())
					domains.Add(d);
				domainsExist = true;
			}
			else if (domainId.Contains(","))
			{
				List<string> listOfDomains = new List<string>(domainId.Split(','));
				ConfigurationDomain configurationDomain = null;
				foreach (string d in listOfDomains)
					if (ConfigurationManager.TryGetDomain(d, out configurationDomain))
					{
						domains.Add(configurationDomain);
						domainsExist = true;
					}
					else
					{
						AddResultDetails(result, "", silent);
						AddResultDetails(result, "Failed | Unknown domain " + d, silent);
						AddListDomains(result.Details);
						Console.WriteLine("Note:    See log file for valid domains");
					}
			}
			else
			{
				ConfigurationDomain configurationDomain = null;
				if (ConfigurationManager.TryGetDomain(domainId, out configurationDomain))
				{
					domains.Add(configurationDomain);
					domainsExist = true;
				}
				else
				{
					AddResultDetails(result, "", silent);
					AddResultDetails(result, "Failed | Unknown domain " + domainId, silent);
					AddListDomains(result.Details);
					Console.WriteLine("Note:    See log file for valid domains");
				}
			}
			return domainsExist;
		}

		/// <summary>
		/// Throws when both the system and domain sets already hold items. Otherwise it moves every
		/// domain item into the system set and re-points the matching associated data, so later
		/// index pairing finds them under the system set.
		/// </summary>
		private void MoveDomainChangeSetToSystemDomain(ImportResult result)
		{
			if (result.SystemValueChangeSet.Count > 0 && result.DomainValueChangeSet.Count > 0)
				throw new ApplicationException("Cannot mix old and new AddValue verbs");
			foreach (StateListItem<configurationValue> item in result.DomainValueChangeSet.RawList)
				result.SystemValueChangeSet.RawList.AddLast(item);
			result.DomainValueChangeSet.RawList.Clear();
			foreach (AssociatedData data in m_valueAssociatedData)
				if (data.ChangeSet == result.DomainValueChangeSet) data.ChangeSet = result.SystemValueChangeSet;
		}

		private void SetDomainChangeSetErrors(ImportResult result, bool silent)
		{
			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
			AddResultDetails(result, "Failure to AddDomainValues when domain is System", silent);
			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);

			string message;
			int index = 0;
			// Relies on the associated data for this set being in the same order and count as its
			// items.
			List<AssociatedData> associatedData = m_valueAssociatedData.FindAll(data => data.ChangeSet == result.DomainValueChangeSet);
			foreach (StateListItem<configurationValue> item in result.DomainValueChangeSet.RawList)
			{
				item.Result = ItemResult.Failed;
				item.ResultMessage = "Failed to AddDomainValue when domain is System";

				message = item.Result.ToString() + " | " + associatedData[index].AssociateVerb.ToString() + " | " + item.State.ToString() +
					" | Key: " + item.Item.Key + " | Message: " + item.ResultMessage;
				AddResultDetails(result, message, silent);

				result.DomainValueFailure++;
				index++;
			}
		}

		/// <summary>
		/// Success and SuccessWithInfo count as successes and Failure as a failure. Any other code
		/// is logged but counted in neither tally.
		/// </summary>
		private static void ProcessImportResult(ImportResult result, bool silent)
		{
			if (result.OperationResult.Count == 0) return;
			result.OperationSuccess = 0;
			result.OperationFailures = 0;

			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
			AddResultDetails(result, "Operations", silent);
			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
			foreach (MetaServiceResult msre in result.OperationResult)
			{
				if (msre.Code == MetaServiceResultCode.Success || msre.Code == MetaServiceResultCode.SuccessWithInfo)
					result.OperationSuccess++;
				else if (msre.Code == MetaServiceResultCode.Failure)
					result.OperationFailures++;

				AddResultDetails(result, msre.Code.ToString() + " " + msre.Text, silent);
			}
		}

		private static void WriteResultsOnConsole(ImportResult result)
		{
			// The values block is printed only when the meta set or the main domain set has items,
			// so a script with only system or SetDomain values prints no values block.
			if (result.MetaChangeSet.RawList.Count > 0 || result.DomainValueChangeSet.RawList.Count > 0)
			{
				Console.WriteLine("---------------------------------------------");
				Console.WriteLine("|           Configuration values            |");
				Console.WriteLine("| Succesful saves/updates:                " + result.ValueSuccess.ToString() + " |");
				Console.WriteLine("| Failures during saves/updates:          " + result.ValueFailure.ToString() + " |");
				Console.WriteLine("|                Meta keys                  |");
				Console.WriteLine("| Succesful saves/updates:                " + result.MetaSuccess.ToString() + " |");
				Console.WriteLine("| Failures during saves/updates:          " + result.MetaFailure.ToString() + " |");
				Console.WriteLine("---------------------------------------------");
			}
			if (result.OperationResult.Count > 0)
			{
				Console.WriteLine("---------------------------------------------");
				Console.WriteLine("|           Operations                      |");
				Console.WriteLine("| Succesful operations:                   " + result.OperationSuccess.ToString() + " |");
				Console.WriteLine("| Failed operations:                      " + result.OperationFailures.ToString() + " |");
				Console.WriteLine("---------------------------------------------");
			}
		}

		/// <summary>
		/// Saves one SetDomain set and counts its items on that ValueResult. It has no associated
		/// data to pair with, so the verb column is logged as "&lt;unknown&gt;" and obsolete verbs
		/// are not flagged here.
		/// </summary>
		private void SaveMetaKeyValues(ValueResult valueResult, ConfigurationDomain domain, ImportResult result, bool silent)
		{
			string message;
			string description;
			string key;

			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
			AddResultDetails(result, "Configuration (" + domain.DomainId + ")", silent);
			valueResult.ValueChangeSet = domain.SaveChangeSet(valueResult.ValueChangeSet);
			StateList<configurationValue> domainValueChangeSet = valueResult.ValueChangeSet;

			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
			foreach (StateListItem<configurationValue> item in domainValueChangeSet.RawList)
			{
				message = item.Result.ToString();
				description = item.State.ToString();
				key = item.Item.Key;

				string message2 = "No message.";
				if (item.ResultMessage != String.Empty)
					message2 = item.ResultMessage;
				AddResultDetails(result, message + " | <unknown> | " + description + " | Key: " + key + " | Message: " + message2, silent);

				// Failed and RuleViolation count as failures, and every other result counts as a
				// success.
				if (item.Result == ItemResult.Failed || item.Result == ItemResult.RuleViolation)
					valueResult.ValueFailure++;
				else
					valueResult.ValueSuccess++;
			}
		}

		/// <summary>
		/// Saves either the system set or the main domain set to the given domain, then logs and
		/// counts each returned item. It relies on SaveChangeSet returning items in the same order
		/// and count as the input, because item n is paired with associatedData[n].
		/// </summary>
		private void SaveMetaKeyValues(ImportResult result, ConfigurationDomain domain, bool silent)
		{
			string message;
			string verb;
			string description;
			string key;
			string message2;

			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);

			StateList<configurationValue> changeSet;
			List<AssociatedData> associatedData;
			if (domain.DomainId == ConfigurationManager.SystemDomain.DomainId)
			{
				AddResultDetails(result, "Configuration (system values)", silent);
				// The matching entries are collected before saving, while
				// result.SystemValueChangeSet is still the object they point to. They are then
				// re-pointed to the returned set so a later lookup can still find them.
				associatedData = m_valueAssociatedData.FindAll(data => data.ChangeSet == result.SystemValueChangeSet);
				result.SystemValueChangeSet = ConfigurationManager.SystemDomain.SaveChangeSet(result.SystemValueChangeSet);
				associatedData.ForEach(data => data.ChangeSet = result.SystemValueChangeSet);
				changeSet = result.SystemValueChangeSet;
			}
			else
			{
				AddResultDetails(result, "Configuration (" + domain.DomainId + ")", silent);
				// The domain entries are not re-pointed, which is why Import restores the original
				// set before each domain.
				associatedData = m_valueAssociatedData.FindAll(data => data.ChangeSet == result.DomainValueChangeSet);
				result.DomainValueChangeSet = domain.SaveChangeSet(result.DomainValueChangeSet);
				changeSet = result.DomainValueChangeSet;
			}

			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);

			int ix = 0;
			foreach (StateListItem<configurationValue> item in changeSet.RawList)
			{
				// RemoveDomainValue and RemoveSystemValue are also recorded as RemoveValue, so
				// this rule covers every remove variant.
				if (item.Result == ItemResult.RuleViolation && associatedData[ix].AssociateVerb == Verbs.RemoveValue)
					item.Result = ItemResult.Success; // Dont fail remove operations, as if they keep on failing no one can import
				message = item.Result.ToString();
				verb = associatedData[ix].AssociateVerb.ToString();
				description = item.State.ToString();
				key = item.Item.Key;

				message2 = "No message.";
				if (item.ResultMessage != String.Empty)
					message2 = item.ResultMessage;

				// Setting the shared flag here triggers the obsolete-verb warning at the end of
				// Import.
				if (associatedData[ix].ObsoleteVerb)
				{
					AddResultDetails(result, "Warning! Use of obsolete verb: " + verb, silent);
					m_useOfObsoleteVerb = true;
				}
				AddResultDetails(result, message + " | " + verb + " | " + description + " | Key: " + key + " | Message: " + message2, silent);

				if (item.Result == ItemResult.Failed || item.Result == ItemResult.RuleViolation)
				{
					if (domain.DomainId == ConfigurationManager.SystemDomain.DomainId) result.SystemValueFailure++;
					else result.DomainValueFailure++;
				}
				else
				{
					if (domain.DomainId == ConfigurationManager.SystemDomain.DomainId) result.SystemValueSuccess++;
					else result.DomainValueSuccess++;
				}

				ix++;
			}
		}

		/// <summary>
		/// Saves the meta key set through MetaManager and pairs the returned items by index with
		/// the meta associated data. This needs the service to keep the order and count of the
		/// items.
		/// </summary>
		private void SaveMetaKeys(ImportResult result, bool silent)
		{
			string message = string.Empty;
			string description = string.Empty;
			string verb = string.Empty;
			string key = string.Empty;

			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
			AddResultDetails(result, "Meta", silent);
			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);

			MetaManager metaWS = new MetaManager(this.ExecutionContext);
			result.MetaChangeSet = metaWS.SaveMetaKeyChangeSet(result.MetaChangeSet);

			int ix = 0;
			foreach (StateListItem<MetaKey> item in result.MetaChangeSet.RawList)
			{
				message = item.Result.ToString();
				verb = m_metaAssociatedData[ix].AssociateVerb.ToString();
				description = item.State.ToString();
				key = item.Item.Key;

				string message2 = "No message.";
				if (item.ResultMessage != String.Empty)
					message2 = item.ResultMessage;

				if (m_metaAssociatedData[ix].ObsoleteVerb)
				{
					AddResultDetails(result, "Warning! Use of obsolete verb: " + verb, silent);
					m_useOfObsoleteVerb = true;
				}
				AddResultDetails(result, message + " | " + verb + " | " + description + " | Key: " + key + " | Message: " + message2, silent);

				// Unlike value saves, only Failed counts as a failure here, so RuleViolation is
				// counted as a success.
				if (item.Result == ItemResult.Failed)
					result.MetaFailure++;
				else
					result.MetaSuccess++;

				ix++;
			}
		}

		/// <summary>
		/// Always appends to Details. The silent flag only decides console output in Import.
		/// </summary>
		private static void AddResultDetails(ImportResult result, string p, bool silent)
		{
			result.Details.Add(p);
		}

		/// <summary>
		/// Reads every line until Peek reports end of input. Meta key lines are recognised
		/// case-insensitively by prefix, but a line is dropped only when it matches a recorded line
		/// exactly.
		/// </summary>
		private List<string> AddToMetaFile(TextReader reader)
		{
			List<string> retVal = new List<string>();
			string statement = string.Empty;
			while (reader.Peek() != -1)
			{
				statement = reader.ReadLine();
				if (!metaKeyList.Contains(statement))
				{
					retVal.Add(statement);
					if (statement.ToUpperInvariant().StartsWith("ADDMETAKEY") || statement.ToUpperInvariant().StartsWith("REMOVEMETAKEY"))
					{
						metaKeyList.Add(statement);
					}
				}
			}
			return retVal;
		}

		public List<string> ListDomains()
		{
			return ConfigurationManager.ListDomains().ConvertAll<string>(ConfigurationDomainToString);
		}

		private static string ConfigurationDomainToString(ConfigurationDomain domain)
		{
			return domain.DomainId;
		}

		/// <summary>
		/// Appends a readable listing of every known domain to the detail log, for use after an
		/// unknown domain id.
		/// </summary>
		private void AddListDomains(List<string> result)
		{
			List<ConfigurationDomain> domains = ConfigurationManager.ListDomains();

			result.Add("");
			result.Add("Available domains:");
			result.Add("-------------------------------------------------------------------------------");
			foreach (ConfigurationDomain cd in domains)
			{
				result.Add("Domain id:          " + cd.DomainId);
				result.Add("Domain Name:        " + cd.DomainName);
				result.Add("Domain description: " + cd.DomainDescription);
				result.Add("-------------------------------------------------------------------------------");
			}
		}

		private MetaServiceResult OnSetDomain(string[] statement)
		{
			return this.SetDomain(statement[1]);
		}

		private MetaServiceResult OnDeleteDomain(string[] statement)
		{
			return this.DeleteDomain(statement[1]);
		}

		private MetaServiceResult OnCreateDomain(string[] statement)
		{
			// Expects Verb|CssDomain|Domain|[Name]|[Description], and the default culture is
			// always empty. With fewer than three fields the indexing throws and the parse stops.
			string cssDomain = statement[1];
			string domain = statement[2];
			string domainName = String.Empty;
			string domainDescription = String.Empty;
			if (statement.Length >= 4)
				domainName = statement[3];
			if (statement.Length >= 5)
				domainDescription = statement[4];

			return this.CreateDomain(domain, domainName, domainDescription, cssDomain, String.Empty);
		}

		private void OnOpenValue(StateList<configurationValue> valueChangeSet, string[] statement)
		{
			// Same as add value once
			this.OnAddValueOnce(valueChangeSet, statement);
		}

		/// <summary>
		/// Expects Verb|SourceKey|TargetKey|[Culture]. The culture defaults to "*-*" and is taken
		/// only when there are exactly four fields.
		/// </summary>
		private void OnCopyValue(StateList<configurationValue> changeSet, string domainId, string[] statement)
		{
			MetaKey sourceKey = new MetaKey();
			MetaKey targetKey = new MetaKey();
			string cultureName = "*-*";
			sourceKey.Key = statement[1];
			targetKey.Key = statement[2];
			if (statement.Length == 4)
				cultureName = statement[3];

			// With the all-domains macro there is no single source domain, so nothing is queued.
			// An id that does not resolve also queues nothing.
			if (domainId == MacroAllDomains)
				return;

			// Look up all matching values from config ws.
			ConfigurationDomain domain;
			if (ConfigurationManager.TryGetDomain(domainId, out domain))
			{
				configurationValue[] values = domain.GetConfigurationValues(sourceKey.Key, cultureName);
				this.CopyValue(changeSet, values, targetKey.Key);
			}
		}

		private void OnAddValue(StateList<configurationValue> changeSet, string[] statement)
		{
			AssociatedData associatedVerb = new AssociatedData();
			associatedVerb.AssociateVerb = Verbs.AddValue;
			associatedVerb.ChangeSet = changeSet;
			m_valueAssociatedData.Add(associatedVerb);

			configurationValue value = new configurationValue();
			this.AddValue(changeSet, statement, value);
		}

		/// <summary>
		/// Queues the value with ImportCriteria.Once. It is also used for AddDomainValueOnce,
		/// AddSystemValueOnce and OpenValue, which are all recorded under one verb.
		/// </summary>
		private void OnAddValueOnce(StateList<configurationValue> valueChangeSet, string[] statement)
		{
			AssociatedData associatedVerb = new AssociatedData();
			associatedVerb.AssociateVerb = Verbs.AddValueOnce;

			// Matched on the untrimmed verb field, so only OpenValue lines are marked obsolete.
			if (statement[0].StartsWith("OpenValue")) { associatedVerb.AssociateVerb = Verbs.OpenValue; associatedVerb.ObsoleteVerb = true; }

			associatedVerb.ChangeSet = valueChangeSet;
			m_valueAssociatedData.Add(associatedVerb);
			configurationValue value = new configurationValue() { ImportCriteria = ImportCriteria.Once };

			this.AddValue(valueChangeSet, statement, value);
		}

		private void CopyValue(StateList<configurationValue> changeSet, configurationValue[] values, string targetKeyName)
		{
			// One AddassociatedData object is added once per copied value, keeping the per-item
			// count aligned with the change set. Copying zero values adds nothing.
			AssociatedData associatedVerb = new AssociatedData();

			associatedVerb.AssociateVerb = Verbs.CopyValue;
			associatedVerb.ChangeSet = changeSet;

			foreach (configurationValue value in values)
			{
				configurationValue copyConfigurationValue = this.MakeConfigurationForCopy(value, targetKeyName);
				changeSet.Add(copyConfigurationValue);
				m_valueAssociatedData.Add(associatedVerb);
			}
		}

		/// <summary>
		/// Builds a new value with every listed field copied from the source except the key, which
		/// becomes the target key.
		/// </summary>
		private configurationValue MakeConfigurationForCopy(configurationValue sourceValue, string targetKeyName)
		{
			return new configurationValue()
			{
				Key = targetKeyName,
				Binding = sourceValue.Binding,
				Culture = sourceValue.Culture,
				DateTime = sourceValue.DateTime,
				Description = sourceValue.Description,
				DisplayName = sourceValue.DisplayName,
				HasCulture = sourceValue.HasCulture,
				ImportCriteria = sourceValue.ImportCriteria,
				State = sourceValue.State,
				ToolTipText = sourceValue.ToolTipText,
				Type = sourceValue.Type,
				Value = sourceValue.Value,
				ValueRealm = sourceValue.ValueRealm
			};
		}

		/// <summary>
		/// With more than four fields the layout is Verb|State|Culture|Key|Value, otherwise
		/// Verb|Culture|Key|Value with state Locked. A value containing '|' therefore needs the
		/// state form: "AddValue|*|K|a|b" has five fields, so "*" is parsed as a state and throws.
		/// </summary>
		private void AddValue(StateList<configurationValue> changeSet, string[] statement, configurationValue value)
		{
			int i = 1;
			if (statement.Length > 4)
			{
				ParseValueState(ref value, statement);
				i = 0;
			}
			else
				value.State = State.Locked;

			// A culture of "*" becomes "*-*". With three fields the value is empty, and with fewer
			// the indexing throws.
			string culture = statement[2 - i].Trim();
			if (culture == "*") culture = "*-*";

			value.Culture = culture;
			value.Key = statement[3 - i];
			// Rejoins all remaining fields with '|', so pipes inside the value survive the earlier
			// split.
			value.Value = JoinFromIndex("|", statement, 4 - i);

			// Placeholders are replaced only in the value, never in the key or culture. Every
			// registered key found in the text is replaced.
			foreach (KeyValuePair<string, string> kvp in Parameters)
				if (value.Value.Contains(kvp.Key))
					value.Value = value.Value.Replace(kvp.Key, kvp.Value);

			changeSet.Add(value);
		}

		/// <summary>
		/// For example, {"a","b","c","d"} from index 2 gives "c|d". A start index equal to the
		/// length gives an empty string.
		/// </summary>
		private static string JoinFromIndex(string seperator, string[] value, int startIndex)
		{
			int count = value.Length - startIndex;
			return String.Join(seperator, value, startIndex, count);
		}

		/// <summary>
		/// Parses statement[1] ignoring case. If that fails, only the exact texts "Open" and
		/// "Locked" are accepted, and any other text rethrows and aborts the parse.
		/// </summary>
		private void ParseValueState(ref configurationValue value, string[] statement)
		{
			// Exception will be thrown if a given state != {open|locked}
			try
			{
				State state =
					(State)Enum.Parse(typeof(State), statement[1].Trim(), true);
				value.State = state;
			}
			catch (Exception ex)
			{
				if (statement[1].Trim() == "Open")
					value.State = State.Open;
				else if (statement[1].Trim() == "Locked")
					value.State = State.Locked;
				else
					throw ex;
			}
		}

		/// <summary>
		/// Expects Verb|State|Culture|Key with no value. The culture "*" becomes "*-*", and
		/// ImportCriteria.State marks the item as a state-only change.
		/// </summary>
		private void OnSetValueState(StateList<configurationValue> valueChangeSet, string[] statement)
		{
			AssociatedData associatedVerb = new AssociatedData();
			associatedVerb.AssociateVerb = Verbs.SetValueState;
			associatedVerb.ChangeSet = valueChangeSet;
			m_valueAssociatedData.Add(associatedVerb);

			configurationValue value = new configurationValue();
			this.ParseValueState(ref value, statement);	// state={open|locked}

			string culture = statement[2].Trim();
			if (culture == "*") culture = "*-*";
			value.Culture = culture;
			value.Key = statement[3];
			value.ImportCriteria = ImportCriteria.State;
			valueChangeSet.Add(value);
			valueChangeSet.SetItemState(value, ItemState.Persisted); // Change state to avoid adding all values
		}

		/// <summary>
		/// Expects Verb|Culture|Key. The culture is trimmed but used as written, and marking the
		/// item Deleted tells the save to remove it.
		/// </summary>
		private void OnRemoveValue(StateList<configurationValue> changeSet, string[] statement)
		{
			AssociatedData associatedVerb = new AssociatedData();
			associatedVerb.AssociateVerb = Verbs.RemoveValue;
			associatedVerb.ChangeSet = changeSet;
			m_valueAssociatedData.Add(associatedVerb);

			configurationValue value = new configurationValue();
			value.Culture = statement[1].Trim();
			value.Key = statement[2];
			changeSet.Add(value);
			changeSet.SetItemState(value, ItemState.Deleted);
		}

		/// <summary>
		/// Expects Verb|Key|Type|Binding|Scope|[ValueRealm]. Type, Binding and ValueRealm must be
		/// exact enum names, and an unknown name throws and stops the parse.
		/// </summary>
		private void OnAddMetaKey(StateList<MetaKey> changeSet, string[] statement)
		{
			AssociatedData associatedVerb = new AssociatedData();
			associatedVerb.AssociateVerb = Verbs.AddMetaKey;
			m_metaAssociatedData.Add(associatedVerb);

			MetaKey metaKey = new MetaKey();
			metaKey.Key = statement[1];
			metaKey.Type = (ConfigurationValueType)Enum.Parse(typeof(ConfigurationValueType), statement[2].Trim());
			metaKey.Binding = (MetaBindingType)Enum.Parse(typeof(MetaBindingType), statement[3].Trim());
			// Only the exact, untrimmed text "Local" gives a culture-specific key, and any other
			// text gives a key without culture.
			metaKey.HasCulture = (statement[4] == "Local");

			if (statement.Length > 5)
				metaKey.ValueRealm = (ValueRealm)Enum.Parse(typeof(ValueRealm), statement[5].Trim());
			else
			{
				// Without an explicit realm, List keys are system-only and all other types get
				// both the Domain and System flags.
				if (metaKey.Type == ConfigurationValueType.List)
					metaKey.ValueRealm = ValueRealm.System;
				else
					metaKey.ValueRealm = ValueRealm.Domain | ValueRealm.System;
			}
			metaKey.Digest = "0";

			changeSet.Add(metaKey);
		}

		/// <summary>
		/// Only the key name is taken from the statement. The Deleted state tells the meta save to
		/// remove it.
		/// </summary>
		private void OnRemoveMetaKey(StateList<MetaKey> changeSet, string[] statement)
		{
			AssociatedData associatedVerb = new AssociatedData();
			associatedVerb.AssociateVerb = Verbs.RemoveMetaKey;
			m_metaAssociatedData.Add(associatedVerb);

			MetaKey key = new MetaKey();
			key.Key = statement[1];
			changeSet.Add(key);
			changeSet.SetItemState(key, ItemState.Deleted);
		}

		/// <summary>
		/// Returns a failure result when the domain id does not resolve. Otherwise the file
		/// writer's result is returned.
		/// </summary>
		public MetaServiceResult ExportValues(string domainId, string exportFile)
		{
			MetaServiceResult result = new MetaServiceResult(MetaServiceResultCode.Failure);

			ConfigurationDomain domain;
			if (ConfigurationManager.TryGetDomain(domainId, out domain))
			{
				ExportFile file = new ExportFile(exportFile);
				result = file.WriteConfigurationStateList(domain.ExportChangeSet());
			}

			return result;
		}

		public MetaServiceResult ExportKeys(string filter, ConfigurationValueType type, string exportFile)
		{
			MetaManager metaManager = new MetaManager(this.ExecutionContext);
			ExportFile file = new ExportFile(exportFile);

			// Loads the keys matching the filter and type, wraps them in a new state list, and
			// writes them to the file.
			return file.WriteMetaStateList(new StateList<MetaKey>(metaManager.LoadMetaKeyExportSet(filter, type).MetaKeys));
		}

		public List<MetaServiceResult> ResetDataBaseConfiguration()
		{
			List<MetaServiceResult> results = new List<MetaServiceResult>();
			ServiceManager sm = new ServiceManager(this.ExecutionContext);
			results.AddRange(sm.ResetDataBaseConfiguration());
			return results;
		}

		/// <summary>
		/// Validates meta keys first, then the configuration values of one domain, and writes each
		/// returned item to the log. Nothing is written to the console, and no ImportResult
		/// counters are set.
		/// </summary>
		public ImportResult ValidateData(string domainId, bool silent = false)
		{
			string description;
			int numberOfMetaErrors = 0; int numberOfValueErrors = 0;
			ImportResult result = new ImportResult();

			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
			AddResultDetails(result, "Meta keys", silent);
			AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
			MetaManager metaWS = new MetaManager(this.ExecutionContext);
			result.MetaChangeSet = metaWS.ValidateMetaData();
			foreach (StateListItem<MetaKey> item in result.MetaChangeSet.RawList)
			{
				string key = item.Item.Key;

				// Every item returned by validation is counted as one error, whatever its result.
				numberOfMetaErrors++;

				if (item.ResultMessage != String.Empty)
					description = item.ResultMessage;
				else
					description = "No message.";
				AddResultDetails(result, "DataValidation | Meta | " + item.Result.ToString() + " | " + key + " | " + description, silent);
			}

			ConfigurationDomain domain;
			// Value validation needs a resolved domain. Otherwise only the meta count is reported,
			// with a failure note for the values.
			if (ConfigurationManager.TryGetDomain(domainId, out domain))
			{
				AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
				AddResultDetails(result, "Configuration values", silent);
				AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
				result.DomainValueChangeSet = domain.ValidateConfigurationData(domainId);
				foreach (StateListItem<configurationValue> item in result.DomainValueChangeSet.RawList)
				{
					string key = item.Item.Key;

					numberOfValueErrors++;

					if (item.ResultMessage != String.Empty)
						description = item.ResultMessage;
					else
						description = "No message.";
					AddResultDetails(result, "DataValidation | Configuration | " + item.Result.ToString() + " | " + key + " | " + description, silent);
				}

				AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
				AddResultDetails(result, "Number of Meta errors: " + numberOfMetaErrors.ToString() + ", ConfigurationValue errors: " + numberOfValueErrors.ToString(), silent);
			}
			else
			{
				AddResultDetails(result, "-------------------------------------------------------------------------------", silent);
				AddResultDetails(result, "Number of Meta errors: " + numberOfMetaErrors.ToString() + ", ConfigurationValue errors: " +
					"Failed - Domain does not exist (" + domainId + ")", silent);
			}

			return result;
		}

		/// <summary>
		/// Removes an application from the application repository. Cascading to remove user data in the domain
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="statement">The statement. (DomainId|Application)</param>
		/// <returns></returns>
		internal MetaServiceResult RemoveApplication(string domain, string[] statement)
		{
			// Exceptions become Failure results, so a failing removal is logged as a failed
			// operation and the rest of the script still runs. Field 0 of the statement holds the
			// verb, so the arguments start at index 1.
			try
			{
				UserConfigurationManager umanager = new UserConfigurationManager(this.ExecutionContext);
				return umanager.RemoveApplication(domain, statement[1]);
			}
			catch (Exception ex)
			{
				return new MetaServiceResult() { Code = MetaServiceResultCode.Failure, Text = ex.Message };
			}
		}

		/// <summary>
		/// Removes an key/application from the application repository. Cascading to remove user date in the domain
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="statement">The statement. (DomainId|Key|Application)</param>
		/// <returns></returns>
		internal MetaServiceResult RemoveKeyApplication(string domain, string[] statement)
		{
			// The key is taken from field 1 and the application from field 2, and the domain comes
			// from the import's domain id argument.
			try
			{
				UserConfigurationManager umanager = new UserConfigurationManager(this.ExecutionContext);
				return umanager.RemoveKeyApplication(domain, statement[1], statement[2]);
			}
			catch (Exception ex)
			{
				return new MetaServiceResult() { Code = MetaServiceResultCode.Failure, Text = ex.Message };
			}
		}

		/// <summary>
		/// Removes an user from the application repository. Cascading to remove user data in the domain
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="statement">The statement. (DomainId|User)</param>
		/// <returns></returns>
		internal MetaServiceResult RemoveUser(string domain, string[] statement)
		{
			// The user is taken from field 1. Any exception, including a missing field, is turned
			// into a Failure result.
			try
			{
				UserConfigurationManager umanager = new UserConfigurationManager(this.ExecutionContext);
				return umanager.RemoveUser(domain, statement[1]);
			}
			catch (Exception ex)
			{
				return new MetaServiceResult() { Code = MetaServiceResultCode.Failure, Text = ex.Message };
			}
		}

		/// <summary>
		/// Removes an user/application from the application repository. Cascading to remove user data in the domain
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="statement">The statement. (DomainId|User|Application)</param>
		/// <returns></returns>
		internal MetaServiceResult RemoveUserApplication(string domain, string[] statement)
		{
			// The user is taken from field 1 and the application from field 2. Exceptions are
			// turned into Failure results.
			try
			{
				UserConfigurationManager umanager = new UserConfigurationManager(this.ExecutionContext);
				return umanager.RemoveUserApplication(domain, statement[1], statement[2]);
			}
			catch (Exception ex)
			{
				return new MetaServiceResult() { Code = MetaServiceResultCode.Failure, Text = ex.Message };
			}
		}

		/// <summary>
		/// Removes an user/key from the application repository. Cascading to remove user data in the domain
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="statement">The statement. (DomainId|User|Key</param>
		/// <returns></returns>
		internal MetaServiceResult RemoveUserKey(string domain, string[] statement)
		{
			// The user is taken from field 1 and the key from field 2. Exceptions are turned into
			// Failure results.
			try
			{
				UserConfigurationManager umanager = new UserConfigurationManager(this.ExecutionContext);
				return umanager.RemoveUserKey(domain, statement[1], statement[2]);
			}
			catch (Exception ex)
			{
				return new MetaServiceResult() { Code = MetaServiceResultCode.Failure, Text = ex.Message };
			}
		}

		/// <summary>
		/// Removes an user/application from the application repository. Cascading to remove user data in the domain
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="statement">The statement. (DomainId|User|Key|Application)</param>
		/// <returns></returns>
		internal MetaServiceResult RemoveUserKeyApplication(string domain, string[] statement)
		{
			// This needs four fields: verb, user, key and application. Fewer fields throw an index
			// exception, which is turned into a Failure result.
			try
			{
				UserConfigurationManager umanager = new UserConfigurationManager(this.ExecutionContext);
				return umanager.RemoveUserKeyApplication(domain, statement[1], statement[2], statement[3]);
			}
			catch (Exception ex)
			{
				return new MetaServiceResult() { Code = MetaServiceResultCode.Failure, Text = ex.Message };
			}
		}

		/// <summary>
		/// Rename an application in the repository. Cascading change in domain.
		/// </summary>
		/// <param name="domain">The domain.</param>
		/// <param name="statement">The statement. (DomainId|OldApplicationName|NewApplicationName</param>
		/// <returns></returns>
		internal MetaServiceResult RenameApplication(string domain, string[] statement)
		{
			// The old application name is taken from field 1 and the new one from field 2.
			// Exceptions are turned into Failure results.
			try
			{
				UserConfigurationManager umanager = new UserConfigurationManager(this.ExecutionContext);
				return umanager.RenameApplication(domain, statement[1], statement[2]);
			}
			catch (Exception ex)
			{
				return new MetaServiceResult() { Code = MetaServiceResultCode.Failure, Text = ex.Message };
			}
		}
	}
}
