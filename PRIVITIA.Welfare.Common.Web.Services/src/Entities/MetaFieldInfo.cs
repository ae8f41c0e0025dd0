/*
 * MetaFieldInfo describes one meta field by key, an optional field type and an optional culture,
 * with RemoveOnEmpty defaulting to true. Every constructor funnels into the three-argument one,
 * which rejects a null or empty key. That constructor builds a CultureInfo only when a culture id
 * is given, so an unrecognised id throws there. CultureString yields the culture name, or the
 * "*-*" wildcard when no culture is set.
 */
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using System;
using System.Globalization;

namespace PRIVITIA.Welfare.Common.Web.Services.Entities
{
    #region MetaFieldInfo Class
    public class MetaFieldInfo
    {
        #region Public Properties
        public string Key { get; set; }
        public CultureInfo Culture { get; set; }
        public FieldType? Type { get; set; }
        public bool RemoveOnEmpty { get; set; }
        public string CultureString
        {
            get { return Culture != null ? Culture.ToString() : "*-*"; }
        }
        #endregion Public Properties

        #region Constructor
        [System.Obsolete( "Use MetaFieldInfo(string key, FieldType type)" )]
        public MetaFieldInfo( string key )
            : this( key, null, null )
        { }

        [System.Obsolete( "Use MetaFieldInfo(string key, FieldType type, string cultureId)" )]
        public MetaFieldInfo( string key, string cultureId )
            : this( key, null, cultureId )
        { }

        public MetaFieldInfo( string key, FieldType type )
            : this( key, type, null )
        {
        }

        public MetaFieldInfo( string key, FieldType? type, string cultureId )
        {
            if ( string.IsNullOrEmpty( key ) )
            {
                // An empty key also raises ArgumentNullException here, not ArgumentException.
                throw new ArgumentNullException( "key" );
            }
            Key = key;
            Type = type;
            RemoveOnEmpty = true;
            if ( string.IsNullOrEmpty( cultureId ) == false )
            {
                Culture = new CultureInfo( cultureId );
            }
        }
        #endregion Constructor
    }
    #endregion MetaFieldInfo Class
}
