/*
 * Holds prerequisite steps in the order they were added and runs every one of them, resetting all
 * of them first so no status from an earlier run remains. One overload returns only pass or fail;
 * the other also builds a text report of the failing steps.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class PrerequisiteStepCollection : ObservableCollection<IPrerequisiteStep>
    {
        public void Reset()
        {
            foreach (var prerequisite in this)
            {
                prerequisite.Reset();
            }
        }

        public bool Validate()
        {
            Reset();

            var result = true;

            // There is no early exit: every step is validated even after one fails, so each ends
            // with its own status.
            foreach (var prerequisite in this)
            {
                if (!prerequisite.Validate(10000000))
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Only failing steps reach the report. An Invalid step always clears result, but a Warning
        /// step clears it only when threatWarningsAsErrors is true, so warnings alone can give true
        /// with a non-empty resultText.
        /// </summary>
        public bool Validate(out string resultText, bool threatWarningsAsErrors)
        {
            var result = true;
            Reset();
            var resultStringBuilder = new StringBuilder();

            foreach (var prerequisite in this)
            {
                if (!prerequisite.Validate(0))
                {
                    FormatText(prerequisite.Name, prerequisite.Instructions, prerequisite.Exception, ref resultStringBuilder);

                    if ((prerequisite.Status == PrerequisiteStepStatus.Warning && threatWarningsAsErrors) ||
                         prerequisite.Status == PrerequisiteStepStatus.Invalid)
                    {
                        result = false;
                    }
                }
            }

            resultText = resultStringBuilder.ToString();
            return result;
        }

        private static void FormatText(string title, string instructions, Exception exception, ref StringBuilder resultText)
        {
            if (resultText == null)
            {
                return;
            }

            // A blank line separates each block from the one before it, and none comes before the
            // first.
            if (resultText.Length > 0)
            {
                resultText.AppendLine();
            }

            resultText.AppendLine("== " + title + " ==");
            resultText.AppendLine(instructions);

            if (exception != null)
            {
                resultText.AppendLine("Exception: " + exception.Message);
                resultText.AppendLine("CallStack: " + exception.StackTrace);
            }
        }
    }
}
