namespace PRIVITIA.Welfare.Common {
	/// <summary>
	/// <p>
	/// Constants used when adding/removing items from the ASP runtime cache.  This constants
  /// file should be located where the cache is being used as local constants may conflict
  /// with constants from other locations.
	/// </p> 
  /// 
  /// Common Fields
	/// <dl>
	///   <dt>ReplayNonceCacheKey</dt>
	///   <dd>
	///     Key prefix for replay detection
	///   </dd>
	/// </dl>
	/// </summary>
	/// <seealso>http://msdn2.microsoft.com/en-us/library/system.web.caching.cache.aspx</seealso>
	public class CacheConstants
	{
		public const string ReplayNonceCacheKey = "PRIVITIA.Welfare.Common.ReplayDetection_";		
		private CacheConstants() {			
		}
	}
}
