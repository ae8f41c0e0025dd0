/*
 * Wraps a tree of InstallationStep objects under a root step named "Steps" and renders it as
 * indented text. ToString walks the tree depth-first through CompileContent. Each step is printed
 * as "[State] Name", followed by its message and correlation id when present, indented four spaces
 * per level.
 */
using System;
using System.Text;

namespace PRIVITIA.Welfare.Common.Installers
{
    public class InstallationResult
    {
        public InstallationStep MainStep { get; set; }
        public DateTime CompletedTime { get; set; }

        public InstallationResult()
        {
            MainStep = new InstallationStep("Steps");
            // Records the construction time, not the time the steps finish.
            CompletedTime = DateTime.Now;
        }

        public override string ToString()
        {
            StringBuilder content = new StringBuilder();

            // A null MainStep gives an empty string.
            if (MainStep != null)
            {
                CompileContent(content, MainStep, 0);
            }

            return content.ToString();
        }

        private void CompileContent(StringBuilder content, InstallationStep step, int level)
        {
            // Level 2 gives eight spaces, and the message and correlation id lines add two more.
            string indentation = new string(' ', level * 4);

            content.AppendLine(indentation + "[" + step.State.ToString() + "] " + step.Name);
            if (!string.IsNullOrEmpty(step.Message))
            {
                content.AppendLine(indentation + "  Message: " + step.Message);
            }
            if (!string.IsNullOrEmpty(step.CorrelationId))
            {
                content.AppendLine(indentation + "  CorrelationId: " + step.CorrelationId);
            }

            foreach (InstallationStep detailStep in step.Details)
            {
                CompileContent(content, detailStep, level + 1);
            }
        }
    }
}
