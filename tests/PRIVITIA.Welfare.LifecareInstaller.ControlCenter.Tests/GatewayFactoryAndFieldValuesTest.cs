/*
 * Checks that GatewayFactory caches the GEM flag gateway for each set of arguments. It also checks
 * that DynamicFieldValueObject's indexer stores a DateTime in round-trip text and accepts null for
 * a field that has no value, without adding one.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Tests
{
    [TestClass]
    public class GatewayFactoryAndFieldValuesTest
    {
        [TestMethod]
        public void GemFlagGateway_AskedForAnotherDomain_IsANewOne_TheSameArgumentsKeepIt()
        {
            var factory = new GatewayFactory();
            // Only the domain argument differs between the first two calls.
            var first = factory.GetGemFlagGateway("ns", "admin", "pw", "D1", "Admin");
            var second = factory.GetGemFlagGateway("ns", "admin", "pw", "D2", "Admin");

            Assert.AreNotSame(first, second);
            Assert.AreSame(second, factory.GetGemFlagGateway("ns", "admin", "pw", "D2", "Admin"));
        }

        [TestMethod]
        public void FieldValueRow_DateTimeIsStoredRoundTrip_NullOnAMissingFieldIsNoError()
        {
            var description = new FieldDescription
            {
                ObjectDescription = new List<FieldDescription> { new FieldDescription { Name = "Start" }, new FieldDescription { Name = "Missing" } }
            };
            var values = new FieldValueObject { Fields = new List<FieldValue> { new FieldValueDateTime { Name = "Start", Value = "2015-01-01" } } };
            var row = new DynamicFieldValueObject(description, values);
            var date = new DateTime(2016, 2, 3, 4, 5, 6);

            // Index 0 is Start, in the order of ObjectDescription. Its stored value "2015-01-01"
            // is replaced by the "o" round-trip text of the new date.
            row[0] = date;
            // Index 1 is Missing, which has no entry in Fields. Setting null must neither throw
            // nor add a field, as the count of one shows.
            row[1] = null;

            Assert.AreEqual(date.ToString("o"), row[0]);
            Assert.IsNull(row[1]);
            Assert.AreEqual(1, values.Fields.Count);
        }
    }
}
