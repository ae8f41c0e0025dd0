/*
 * Keeps a per-request bag of user properties in the request's Items collection under a single key.
 * Setter returns a write-only view that creates the bag on first use. The static Get methods read
 * single entries back and return an empty string or empty list when either the bag or the entry is
 * absent. ToQueryStrings and FromQueryStrings flatten the bag into QueryStrings and restore it,
 * spreading the role list over numbered keys.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Web {
	//--------------------------------------------------------------
	// Usage for setting a user property
	// Web1 (http://server/Login.aspx.cs):
	//		HttpProperty.Setter(Context).PersonId = "123678";

	public class HttpProperty {
		/// <summary>
		/// Key in IHttpContext.Items under which the shared Dictionary is stored.
		/// </summary>
		private const string PropertiesContextKey = "PRIVITIA.Welfare.Properties";

		/// <summary>
		/// Writes straight into the dictionary it was given, so values are visible to the Get
		/// methods at once. The typed setters overwrite any existing entry.
		/// </summary>
		public class HttpPropertySetter {
			private Dictionary<string, object> m_properties;
			public HttpPropertySetter(Dictionary<string, object> properties) {
				m_properties = properties;
			}
			public string PersonId {
				set { m_properties["Internal.PersonId"] = value; }
			}
			public string Actor {
				set { m_properties["Internal.Actor"] = value; }
			}
			public List<string> Roles {
				set { m_properties["Internal.Roles"] = value; }
			}
			public string AuthenticationType {
				set { m_properties["Internal.AuthenticationType"] = value; }
			}
			public string UserId {
				set { m_properties["Internal.UserId"] = value; }
			}

			public string Password {
				set { m_properties["Internal.Password"] = value; }
			}
			public string FirstName {
				set { m_properties["Internal.FirstName"] = value; }
			}
			public string LastName {
				set { m_properties["Internal.LastName"] = value; }
			}
            public string Domain {
                set { m_properties["Internal.Domain"] = value; }
            }
            public string NetTypeID {
                set { m_properties["Internal.NetTypeID"] = value; }
            }
            public string MethodTypeID {
                set { m_properties["Internal.MethodTypeID"] = value; }
            }

            /// <summary>
            /// Uses Dictionary.Add, so a key already in the bag throws ArgumentException, unlike
            /// the typed setters.
            /// </summary>
            public void Add(string key, string value) {
                m_properties.Add(key, value);
            }
		}

		/// <summary>
		/// An entry under the key that is not a Dictionary&lt;string, object&gt; is treated as
		/// absent and replaced with a new empty bag.
		/// </summary>
		public static HttpPropertySetter Setter(IHttpContext context) {
			Dictionary<string, object> properties = context.Items[PropertiesContextKey] as Dictionary<string, object>;
			if (properties == null) {
				properties = new Dictionary<string, object>();
				context.Items[PropertiesContextKey] = properties;
			}
			return new HttpPropertySetter(properties);
		}

		/// <summary>
		/// Wraps the caller's dictionary directly, without touching any request context.
		/// </summary>
		public static HttpPropertySetter Setter(Dictionary<string, object> properties) {
			return new HttpPropertySetter(properties);
		}

        /// <summary>
        /// Every Get method follows this pattern. Unlike Setter it uses a hard cast, so a
        /// non-dictionary entry under the key throws InvalidCastException. A stored value of
        /// another type yields null from the as cast rather than an empty string.
        /// </summary>
        public static string GetPersonId(IHttpContext context) {
			object obj = null;
			Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
			if (properties != null)
				properties.TryGetValue("Internal.PersonId", out obj);
			if (obj != null)
				return obj as string;
			return string.Empty;
		}
		public static string GetActor(IHttpContext context) {
			object obj = null;
			Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
			if (properties != null)
				properties.TryGetValue("Internal.Actor", out obj);
			if (obj != null)
				return obj as string;
			return string.Empty;
		}
		/// <summary>
		/// Returns the stored list itself, so changes made by the caller alter the bag. An absent
		/// entry gives a new empty list.
		/// </summary>
		public static List<string> GetRoles(IHttpContext context) {
			object obj = null;
			Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
			if (properties != null)
				properties.TryGetValue("Internal.Roles", out obj);
			if (obj != null)
				return obj as List<string>;
			return new List<string>(0);
		}
		public static string GetAuthenticationType(IHttpContext context) {
			object obj = null;
			Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
			if (properties != null)
				properties.TryGetValue("Internal.AuthenticationType", out obj);
			if (obj != null)
				return obj as string;
			return string.Empty;
		}
        public static string GetUserId(IHttpContext context) {
			object obj = null;
			Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
			if (properties != null)
				properties.TryGetValue("Internal.UserId", out obj);
			if (obj != null)
				return obj as string;
			return string.Empty;
		}
		public static string GetPassword(IHttpContext context) {
			object obj = null;
			Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
			if (properties != null)
				properties.TryGetValue("Internal.Password", out obj);
			if (obj != null)
				return obj as string;
			return string.Empty;
		}
        public static string GetFirstName(IHttpContext context) {
            object obj = null;
            Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
            if (properties != null)
                properties.TryGetValue("Internal.FirstName", out obj);
            if (obj != null)
                return obj as string;
            return string.Empty;
        }
        public static string GetLastName(IHttpContext context) {
            object obj = null;
            Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
            if (properties != null)
                properties.TryGetValue("Internal.LastName", out obj);
            if (obj != null)
                return obj as string;
            return string.Empty;
        }
		public static string GetDomain(IHttpContext context) {
			object obj = null;
			Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
			if (properties != null)
				properties.TryGetValue("Internal.Domain", out obj);
			if (obj != null)
				return obj as string;
			return string.Empty;
		}
        public static string GetNetTypeID(IHttpContext context) {
            object obj = null;
            Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
            if (properties != null)
                properties.TryGetValue("Internal.NetTypeID", out obj);
            if (obj != null)
                return obj as string;
            return string.Empty;
        }
        public static string GetMethodTypeID(IHttpContext context) {
            object obj = null;
            Dictionary<string, object> properties = (Dictionary<string, object>)context.Items[PropertiesContextKey];
            if (properties != null)
                properties.TryGetValue("Internal.MethodTypeID", out obj);
            if (obj != null)
                return obj as string;
            return string.Empty;
        }

        /// <summary>
        /// Every entry except roles is added under its own key, and empty strings are skipped. A
        /// null value passes the check and is added as null, while a non-string value throws
        /// InvalidCastException at the cast. Roles become numbered keys, so a list of "a" and "b"
        /// becomes Internal.Roles0=a and Internal.Roles1=b.
        /// </summary>
        public static QueryStrings ToQueryStrings(Dictionary<string, object> properties) {
			QueryStrings qStrings = new QueryStrings();
			List<string> roles = null;

			foreach (KeyValuePair<string, object> pair in properties) {
				if (pair.Key != "Internal.Roles") {//if role then ignore
                    if ((string)pair.Value != string.Empty) 
                        qStrings.Add(pair.Key, pair.Value as string);
				}
				else
					roles = pair.Value as List<string>;
			}
			// A missing role entry, or one that is not a List<string>, adds no role keys.
			if (roles == null)
				return qStrings;
			int i = 0;
			foreach (string role in roles) {
				qStrings.Add("Internal.Roles" + i++, role);
			}
			return qStrings;
		}

		/// <summary>
		/// Reverses ToQueryStrings into the request's bag. Every key starting with Internal.Roles
		/// joins one role list, in the order qs.Keys returns them. Other keys are added with Add,
		/// which throws if the bag already holds that key.
		/// </summary>
		public static void FromQueryStrings(IHttpContext context, QueryStrings qs) {
			List<string> roles = new List<string>();
			foreach (string key in qs.Keys) {
				if (key.StartsWith("Internal.Roles"))
					roles.Add(qs[key]);
				else
					Setter(context).Add(key, qs[key]);
			}
			// Roles are set only when at least one role key was present; otherwise any existing
			// role list is kept.
			if (roles.Count > 0)
				Setter(context).Roles = roles;
		}
	}
}
