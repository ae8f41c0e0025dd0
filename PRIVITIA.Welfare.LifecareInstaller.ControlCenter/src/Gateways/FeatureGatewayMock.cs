/*
 * Supplies a fixed set of licensed features and, for any of them, an IFeatureWS whose answers are
 * built in code instead of being fetched over the network. ListLicensedFeatures returns six
 * features, and CreateFeatureWSForFeature returns a fresh FeatureWSMock whatever feature it is
 * given, so every feature gets the same behaviour. The field names in GetFeatureDescription match
 * the names in GetFeatureValues, so a caller can pair each value with its description by name.
 * Nothing is stored between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using Feature = PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models.Feature;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    /// <summary>
    /// Holds no state: each method builds its result afresh, so repeated calls return equal but
    /// separate objects.
    /// </summary>
    internal class FeatureGatewayMock : IFeatureGateway
    {
        /// <summary>
        /// Returns a new array on every call with two systems, Edu and EC, each having a Complete,
        /// an Error and an OnOff feature, all disabled. The Id joins system and name with an
        /// underscore, e.g. System "EC" plus Name "Error" gives "EC_Error". The OnOff entries set
        /// no Uri. The Error ids contain "Error", which makes FeatureWSMock.GetFeatureValues throw
        /// for them.
        /// </summary>
        public IEnumerable<Feature> ListLicensedFeatures()
        {
            return new Feature[]
            {
                new Feature { Id = "Edu_Complete", Name = "Complete", Enabled = false, System = "Edu", Uri = new Uri("http://127.0.0.1/Edu/WS/V1/FeatureWS.svc")},
                new Feature { Id = "Edu_Error", Name = "Error", Enabled = false, System = "Edu", Uri = new Uri("http://127.0.0.1/Edu/Error/WS/V1/FeatureWS.svc")},
                new Feature { Id = "Edu_OnOff", Name = "OnOff", Enabled = false, System = "Edu"},
                new Feature { Id = "EC_Complete", Name = "Complete", Enabled = false, System = "EC", Uri = new Uri("http://127.0.0.1/EC/WS/V1/FeatureWS.svc")},
                new Feature { Id = "EC_Error", Name = "Error", Enabled = false, System = "EC", Uri = new Uri("http://127.0.0.1/EC/Error/WS/V1/FeatureWS.svc") },
                new Feature { Id = "EC_OnOff", Name = "OnOff", Enabled = false, System = "EC"}
            };
        }

        /// <summary>
        /// Returns a new FeatureWSMock for any feature, so every feature, with or without a Uri and
        /// including the OnOff ones, gets the same behaviour.
        /// </summary>
        public IFeatureWS CreateFeatureWSForFeature(Feature feature)
        {
            return new FeatureWSMock();
        }

        /// <summary>
        /// Answers IFeatureWS calls from values built in code; whether a call succeeds depends only
        /// on which method is called and, for GetFeatureValues, on the feature id.
        /// </summary>
        internal class FeatureWSMock : IFeatureWS
        {            
            public bool IsManagedFeature(string featureId)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Reports success with one successful message for any domain, feature id and culture;
            /// nothing is recorded, so a later GetFeatureValues returns the same data as before.
            /// </summary>
            [SuppressMessage("ReSharper", "InconsistentNaming")]
            [SuppressMessage("ReSharper", "SpecifyACultureInStringConversionExplicitly")]
            public FeatureResult ActivateFeature(string domain, string featureId, string culture)
            {
                return new FeatureResult
                {
                    Success = true,
                    Messages = new List<FeatureMessage>
                    {
                        new FeatureMessage { Message = "Feature activated", Success = true }
                    }
                };                
            }

            /// <summary>
            /// Reports failure with one failed message whatever the arguments, so callers always
            /// see the deactivation attempt fail.
            /// </summary>
            public FeatureResult DeactivateFeature(string domain, string featureId, string culture)
            {
                return new FeatureResult
                {
                    Success = false,
                    Messages = new List<FeatureMessage>
                    {
                        new FeatureMessage { Message = "Feature deactivation not supported", Success = false }
                    }
                };
            }

            /// <summary>
            /// Returns the same description whatever the arguments: seven scalar fields, one of
            /// each simple FieldType, followed by an Object field and a List field whose sub-fields
            /// come from listFields.
            /// </summary>
            public FeatureDescription GetFeatureDescription(string featureId, string culture, string domainId = "")
            {
                // Blocks the calling thread for 100 ms, so each call takes at least that long;
                // called on a UI thread, it stalls that thread for the duration.
                Thread.Sleep(100);
                // Sub-field layout for both ObjectOption and ListOption; both FieldDescriptions
                // reference this one list instance, so changing it changes both. Its names match
                // the nested FieldValue names that GetFeatureValues returns.
                var listFields = new List<FieldDescription>()
                {
                    new FieldDescription
                    {
                        Name = "Bool",
                        DisplayName = "Enabled",
                        Type = FieldType.Bool
                    },
                    new FieldDescription
                    {
                        Name = "DateTime",
                        DisplayName = "Date",
                        Type = FieldType.DateTime
                    },
                    new FieldDescription
                    {
                        Name = "Integer",
                        DisplayName = "Integer",
                        Type = FieldType.Integer
                    },
                    new FieldDescription
                    {
                        Name = "String",
                        DisplayName = "String",
                        Type = FieldType.String
                    },
                    new FieldDescription
                    {
                        Name = "Password",
                        DisplayName = "Password",
                        Type = FieldType.Password
                    },
                    new FieldDescription
                    {
                        Name = "Hidden",
                        DisplayName = "Hidden",
                        Type = FieldType.Hidden
                    },
                    new FieldDescription
                    {
                        Name = "ReadOnly",
                        DisplayName = "ReadOnly",
                        Type = FieldType.ReadOnly
                    },
                };
                // The nine top-level names here match the nine top-level names GetFeatureValues
                // returns, so every returned value has a description of the same name.
                return new FeatureDescription
                {
                    Name = "Feature name",
                    Description = "Feature description goes here that a system administrator can understand",
                    Fields = new List<FieldDescription>
                    {
                        new FieldDescription
                        {
                            // Only this field and IntegerOption carry help text; the other fields
                            // set Description to an empty string.
                            Name = "BoolOption",
                            DisplayName = "Bool option",
                            Type = FieldType.Bool,
                            Description = "Help text goes here"
                        },
                        new FieldDescription
                        {
                            Name = "DateTimeOption",
                            DisplayName = "DateTime option",
                            Type = FieldType.DateTime,
                            Description = "",
                        },
                        new FieldDescription
                        {
                            Name = "IntegerOption",
                            DisplayName = "Integer option",
                            Type = FieldType.Integer,
                            Description = "Or more description goes here",
                        },
                        new FieldDescription
                        {
                            Name = "StringOption",
                            DisplayName = "String option",
                            Type = FieldType.String,
                            Description = "",
                        },
                        new FieldDescription
                        {
                            Name = "PasswordOption",
                            DisplayName = "Password option",
                            Type = FieldType.Password,
                            Description = "",
                        },
                        new FieldDescription
                        {
                            Name = "HiddenOption",
                            DisplayName = "Hidden option",
                            Type = FieldType.Hidden,
                            Description = "",
                        },                        
                        new FieldDescription
                        {
                            Name = "ReadOnlyOption",
                            DisplayName = "ReadOnly option",
                            Type = FieldType.ReadOnly,
                            Description = "",
                        },
                        new FieldDescription
                        {
                            Name = "ObjectOption",
                            DisplayName = "Object option",
                            Type = FieldType.Object,
                            Description = "",
                            ObjectDescription = listFields
                        },
                        new FieldDescription
                        {
                            Name = "ListOption",
                            DisplayName = "List option",
                            Type = FieldType.List,
                            Description = "",
                            ObjectDescription = listFields
                        }
                    }
                };
            }

            /// <summary>
            /// Returns one value for each field of GetFeatureDescription, every value as a string:
            /// booleans as "True" or "False", dates as yyyy-MM-dd text, integers as decimal text.
            /// The data is the same for every domain and for every feature id that does not contain
            /// "Error".
            /// </summary>
            public FeatureValues GetFeatureValues(string domain, string featureId)
            {
                // This is the same 100 ms block as in GetFeatureDescription, and it runs before
                // the id check, so failing ids also take at least that long.
                Thread.Sleep(100);

                // Ordinal, case-sensitive substring test: "Edu_Error" and "EC_Error" throw, while
                // "Edu_Complete" and "EC_OnOff" continue. A null featureId throws
                // NullReferenceException here instead.
                if (featureId.Contains("Error"))
                {
                    // Raised as a WCF FaultException, the type a service fault surfaces as on the
                    // client side, with "Unknown error" as its reason text.
                    throw new FaultException("Unknown error");                    
                }
                return new FeatureValues
                {
                    Values = new List<FieldValue>
                    {
                        new FieldValueBool { Name = "BoolOption", Value = true.ToString() },
                        new FieldValueDateTime { Name = "DateTimeOption", Value = "2015-01-01" },
                        new FieldValueInteger { Name = "IntegerOption", Value = "42" },
                        new FieldValueString { Name = "StringOption", Value = "The question is?" },
                        new FieldValuePassword { Name = "PasswordOption", Value = "Password" },
                        new FieldValueHidden { Name = "HiddenOption", Value = "Hidden" },
                        new FieldValueReadOnly { Name = "ReadOnlyOption", Value = "ReadOnly" },
                        new FieldValueObject
                        {
                            Name = "ObjectOption",
                            Fields = new List<FieldValue>
                            {
                                new FieldValueString { Name = "String", Value = "Value" },
                                new FieldValueInteger { Name = "Integer", Value = "42" },
                                new FieldValueDateTime { Name = "DateTime", Value = "2015-01-02" },
                                new FieldValueBool { Name = "Bool", Value = "True" },
                                new FieldValuePassword { Name = "Password", Value = "Password" },
                                new FieldValueHidden { Name = "Hidden", Value = "Hidden" },
                                new FieldValueReadOnly { Name = "ReadOnly", Value = "ReadOnly" }
                            }
                        },
                        new FieldValueList
                        {
                            Name = "ListOption",
                            Values = new List<FieldValueObject>
                            {
                                new FieldValueObject
                                {
                                    // List entries set Fields but no Name. The second entry lists
                                    // the same sub-field names in a different order, so entries
                                    // line up with listFields by name, not by position.
                                    Fields = new List<FieldValue>
                                    {
                                        new FieldValueString { Name = "String", Value = "Hello World" },
                                        new FieldValueInteger { Name = "Integer", Value = "314" },
                                        new FieldValueDateTime { Name = "DateTime", Value = "2016-01-02" },
                                        new FieldValueBool { Name = "Bool", Value = "True" },
                                        new FieldValuePassword { Name = "Password", Value = "Password1" },
                                        new FieldValueHidden { Name = "Hidden", Value = "Hidden1" },
                                        new FieldValueReadOnly { Name = "ReadOnly", Value = "ReadOnly1" }
                                    }
                                },
                                new FieldValueObject
                                {
                                    Fields = new List<FieldValue>
                                    {
                                        new FieldValueBool { Name = "Bool", Value = "False" },
                                        new FieldValueDateTime { Name = "DateTime", Value = "2013-01-02" },
                                        new FieldValueInteger { Name = "Integer", Value = "84" },
                                        new FieldValueString { Name = "String", Value = "More" },
                                        new FieldValuePassword { Name = "Password", Value = "Password2" },
                                        new FieldValueHidden { Name = "Hidden", Value = "Hidden2" },
                                        new FieldValueReadOnly { Name = "ReadOnly", Value = "ReadOnly2" }
                                    }
                                }
                            }
                        }
                    }
                };
            }

            public FeatureValues GetGeneratedFeatureValues(string domain, string featureId)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Reports success without storing the values, so a later GetFeatureValues still
            /// returns the fixed data; Messages is left unset.
            /// </summary>
            public FeatureResult SetFeatureValues(string domain, string featureId, FeatureValues values, string culture)
            {
                return new FeatureResult { Success = true };
            }

            public FeatureResult RunOperationalWsInstallWithCredentials(string domainOrCustomer, string featureId, string source, string username, string password)
            {
                throw new NotImplementedException();
            }
        }
    }
}
