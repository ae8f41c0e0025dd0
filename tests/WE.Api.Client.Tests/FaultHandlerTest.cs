/*
 * Tests how the fault handler turns exceptions into ApiFault values with a status, code and
 * message, and how MetaPropertyPresenter builds a format string and meta key list from an
 * ApiFault. Each test gives the handler a ListLogger that only records the faults passed to it, so
 * a test can check what was logged.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using WE.Api.Common.Exceptions;
using WE.Api.Common.Faults;
using WE.Api.Common.Interfaces;
using WE.Api.Models.V1.Faults;
using WE.Meta;

namespace WE.Api.Client.Tests
{
    [TestClass]
    public class FaultHandlerTest
    {
        private sealed class ListLogger : IFaultLogger<ApiFault>
        {
            public readonly List<ApiFault> Logged = new List<ApiFault>();
            public void Log(ApiFault fault, Exception exception = null) => Logged.Add(fault);
        }

        private readonly ListLogger _logger = new ListLogger();

        [TestMethod]
        public void NotFoundException_MapsToNotFoundFault()
        {
            var handler = new FaultHandler(_logger);

            // Create is called through IFactory; the check on Logged[0] shows that this path logs
            // the same fault instance it returns.
            var fault = ((IFactory<ApiFault, Exception>)handler).Create(new ResourceNotFoundException("user/42"));

            Assert.AreEqual(404, fault.Status);
            Assert.AreEqual("NotFound", fault.Code);
            Assert.AreEqual("Not found: user/42", fault.Message);
            Assert.AreSame(fault, _logger.Logged[0]);
        }

        [TestMethod]
        public void CommonExceptionErrorIds_MapToTheirFaults()
        {
            var handler = new FaultHandler(_logger);

            // DoesNotExist maps to NotFound and InvalidArgument to BadRequest, while an exception
            // with no mapping falls back to InternalServerError.
            Assert.AreEqual("NotFound", handler.CreateApiFault(new CommonException("gone", CommonException.ErrorCode.DoesNotExist)).Code);
            Assert.AreEqual("BadRequest", handler.CreateApiFault(new CommonException("bad", CommonException.ErrorCode.InvalidArgument)).Code);
            Assert.AreEqual("InternalServerError", handler.CreateApiFault(new InvalidOperationException("x")).Code);
        }

        [TestMethod]
        public void ProtectedCall_ThrowsFaultExceptionWithTheFault()
        {
            var handler = new FaultHandler(_logger);

            // ThrowsExactly fails on a subclass, so the handler must throw
            // FaultException<ApiFault> itself; the ArgumentNullException maps to BadRequest with
            // the parameter name in its message.
            var ex = Assert.ThrowsExactly<System.ServiceModel.FaultException<ApiFault>>(
                () => handler.ProtectAction(() => throw new ArgumentNullException("name")));

            Assert.AreEqual("BadRequest", ex.Detail.Code);
            StringAssert.Contains(ex.Detail.Message, "name");
        }

        [TestMethod]
        public void MetaPropertyPresenter_SkipsDefaultsAndNumbersPlaceholders()
        {
            var presenter = new MetaPropertyPresenter();
            presenter.AddMap(new KeyPropertyMap { KeyName = "Meta.Name", PropertyName = "Message" });
            presenter.AddMap(new KeyPropertyMap { KeyName = "Meta.Status", PropertyName = "Status", FilterDefault = true });
            presenter.AddMap(new KeyPropertyMap { KeyName = "Meta.Code", PropertyName = "Code", ValueIsMetaKey = true });

            // Message "hello" gives "{0}: hello" with key Meta.Name, and Status 0 is the int
            // default that FilterDefault drops. Code gives a placeholder for its key and one more
            // for its value "NotFound", which is read as a meta key.
            var bundle = presenter.GenerateMetaBundle(new ApiFault(0, "NotFound", "hello", null));

            Assert.AreEqual("{0}: hello, {1}: {2}", bundle.FormatString);
            CollectionAssert.AreEqual(new[] { "Meta.Name", "Meta.Code", "NotFound" }, bundle.MetaKeys);
        }

        [TestMethod]
        public void MetaPropertyPresenter_ValueKeyResolvedToNull()
        {
            var presenter = new MetaPropertyPresenter();
            // The resolver turns every code into null, yet the bundle is expected to keep the {1}
            // placeholder and a null key for it.
            presenter.AddMap(new KeyPropertyMap { KeyName = "Meta.Code", PropertyName = "Code", ValueIsMetaKey = true, Resolver = code => null });

            var bundle = presenter.GenerateMetaBundle(new ApiFault(0, "NotFound", "hello", null));

            Assert.AreEqual("{0}: {1}", bundle.FormatString);
            CollectionAssert.AreEqual(new[] { "Meta.Code", null }, bundle.MetaKeys);
        }
    }
}
