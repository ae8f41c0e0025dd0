/*
 * Exercises DynamicFieldValueObject through the dynamic keyword, so each member access such as
 * .Bool is resolved at run time against the named fields of a FieldValueObject rather than against
 * compiled properties. Every test builds a fresh two-field object from CreateFieldValueObject,
 * passing null as the first constructor argument, then reads or writes a field by name and checks
 * what comes back.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

#pragma warning  disable 1591

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.UnitTests.Models
{
    [TestClass]
    public class DynamicFieldValueObjectTest
    {
        #region Get

        /// <summary>
        /// The Bool field holds the text from bool.TrueString, so the read is compared with the
        /// string "True", not with a bool.
        /// </summary>
        [TestMethod]
        public void GivenExistingField_WhenGet_ThenValueReturned()
        {
            // prepare

            dynamic dynamicFieldValueObject = new DynamicFieldValueObject(null, CreateFieldValueObject());

            // perform

            var actual = dynamicFieldValueObject.Bool;

            // assert

            Assert.AreEqual("True", actual);
        }

        /// <summary>
        /// No field is named Missing, and the test expects null for that unknown name rather than
        /// an exception.
        /// </summary>
        [TestMethod]
        public void GivenMissingField_WhenGet_ThenNullReturned()
        {
            // prepare

            dynamic dynamicFieldValueObject = new DynamicFieldValueObject(null, CreateFieldValueObject());

            // perform

            var actual = dynamicFieldValueObject.Missing;

            // assert

            Assert.IsNull(actual);
        }
        #endregion

        #region Set

        [TestMethod]
        public void GivenExistingField_WhenSet_ThenValueUpdated()
        {
            // prepare

            dynamic dynamicFieldValueObject = new DynamicFieldValueObject(null, CreateFieldValueObject());

            // perform

            dynamicFieldValueObject.Bool = false;
            // A bool false is assigned, but the read back is expected to equal the string "False",
            // so the value comes back in text form.
            var actual = dynamicFieldValueObject.Bool;

            // assert

            Assert.AreEqual("False", actual);
        }

        [TestMethod]
        public void GivenMissingField_WhenSet_ThenValueAdded()
        {
            // prepare

            dynamic dynamicFieldValueObject = new DynamicFieldValueObject(null, CreateFieldValueObject());

            // perform

            dynamicFieldValueObject.Missing = "Not";
            // Reading the same name again shows that the earlier write created the field rather
            // than dropping it.
            var actual = dynamicFieldValueObject.Missing;

            // assert

            Assert.AreEqual("Not", actual);
        }

        #endregion

        private FieldValueObject CreateFieldValueObject()
        {
            // Only the fields Bool and String exist here, and the missing-field tests rely on no
            // field being named Missing.
            var fieldValueObject = new FieldValueObject();
            fieldValueObject.Fields = new System.Collections.Generic.List<FieldValue>
            {
                new FieldValueBool { Name = "Bool", Value = bool.TrueString },
                new FieldValueString { Name = "String", Value = "Hello" },
            };

            return fieldValueObject;
        }
    }
}
