namespace PRIVITIA.Welfare.Titan.Security
{
	public class IdpArtifactHandler : HandlerBase
	{
		/// <summary>
		/// Resolves an idp artifact
		/// </summary>
		/// <param name="metaServiceUriStr">The meta service uri</param>
		/// <param name="domain">The domain</param>
		/// <param name="artifact">The artifact</param>
		/// <param name="propertiesEnc">The encoded properties</param>
		/// <returns>true if resolved artifact correctly, otherwise false</returns>
		public bool ResolveIdpArtifact(string metaServiceUriStr, string domain, string artifact, out string propertiesEnc)
		{
			propertiesEnc = "";
			SetMetaServiceUri(metaServiceUriStr);
			var token = new Common.ServiceModel.ArtifactService("*").ResolveArtifact(artifact);
			LogPropertiesToFile("ResolveIdpArtifact", token.Properties);
			if (token.Properties.ContainsKey("Domain") && token.Properties["Domain"].ToLower().Equals(domain.ToLower()))
			{
				propertiesEnc = EncodeProperties(token.Properties);
				return true;
			}

			return false;
		}
	}
}
