/*
 * Implements ITssHandler by forwarding every member unchanged to one wrapped TssHandler. No member
 * adds checks, caching or translation, so arguments, results, out values and exceptions pass
 * straight through to and from TssHandler.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Titan.Misc.Container;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
	public class TssHandlerImpl : ITssHandler
	{
		/// <summary>
		/// The only state: it is set once in the constructor and used by every forwarded call.
		/// </summary>
		private readonly TssHandler _tssHandler;

		public string TnsAddress
		{
			get { return _tssHandler.TnsAddress; }
		}

		public string TssDomain
		{
			get
			{
				return _tssHandler.TssDomain;
			}
		}


		public string ProvisioningVersionStr
		{
			get { return _tssHandler.ProvisioningVersionStr; }
		}

		/// <summary>
		/// There is no null check here, so a null handler only fails at the first forwarded call.
		/// </summary>
		public TssHandlerImpl(TssHandler tssHandler)
		{
			_tssHandler = tssHandler;
		}

		/// <summary>
		/// Releases the wrapped handler; any later call goes to a disposed TssHandler.
		/// </summary>
		public void Dispose()
		{
			_tssHandler.Dispose();
		}

		public bool TssIdExist(string tssId)
		{
			return _tssHandler.TssIdExist(tssId);
		}

		public bool TssIdAvailable(string tssId)
		{
			return _tssHandler.TssIdAvailable(tssId);
		}

		public void CreateAccount(string tssId, string name, string description, string unit)
		{
			_tssHandler.CreateAccount(tssId, name, description, unit);
		}

		public void DeleteAccount(string tssId)
		{
			_tssHandler.DeleteAccount(tssId);
		}

		public bool IsIdpUser(string tssId)
		{
			return _tssHandler.IsIdpUser(tssId);
		}

		public Credentials GetAdCredentials(string tssId)
		{
			return _tssHandler.GetAdCredentials(tssId);
		}

		public string GetMunicipalityCode()
		{
			return _tssHandler.GetMunicipalityCode();
		}



		public string GetDomainIdentifier()
		{
			return _tssHandler.GetDomainIdentifier();
		}

		public string GetDnsConnectString()
		{
			return _tssHandler.GetDnsConnectString();
		}

		public string GetName(string tssId)
		{
			return _tssHandler.GetName(tssId);
		}

		public bool SetUserIdpState(string tssId, PersonId id, bool enable)
		{
			return _tssHandler.SetUserIdpState(tssId, id, enable);
		}

		/// <summary>
		/// This overload hands back previousIds through its out parameter from the wrapped handler;
		/// the two-argument overload below takes an id list as input instead.
		/// </summary>
		public void UpdateAccount(string tssId, IEnumerable<PersonId> personIds, out IEnumerable<PersonId> previousIds)
		{
			_tssHandler.UpdateAccount(tssId, personIds, out previousIds);
		}

		public void UpdateAccount(string tssId, IEnumerable<PersonId> previousIds)
		{
			_tssHandler.UpdateAccount(tssId, previousIds);
		}

		public TssIdpUser GetTssIdpUser(string tssId)
		{
			return _tssHandler.GetTssIdpUser(tssId);
		}

		/// <summary>
		/// AdUserHelper passes the TssIdpUser returned here into account creation;
		/// WriteAdCredentials accepts such a user.
		/// </summary>
		public TssIdpUser CreateAdCredentials(string tssId)
		{
			return _tssHandler.CreateAdCredentials(tssId);
		}

		public void WriteAdCredentials(TssIdpUser tssIdpUser)
		{
			_tssHandler.WriteAdCredentials(tssIdpUser);
		}

		public AdSettings GetAdSettings()
		{
			return _tssHandler.GetAdSettings();
		}

		public Dictionary<string, string> GetUnusableUsersWithDefinedAdUsers()
		{
			return _tssHandler.GetUnusableUsersWithDefinedAdUsers();
		}

		public Dictionary<string, string> GetUsableUsers()
		{
			return _tssHandler.GetUsableUsers();
		}

		public void DeleteAdSettings(string tssUser)
		{
			_tssHandler.DeleteAdSettings(tssUser);
		}

		public void SetUnavailable(string tssUser)
		{
			_tssHandler.SetUnavailable(tssUser);
		}
	}
}
