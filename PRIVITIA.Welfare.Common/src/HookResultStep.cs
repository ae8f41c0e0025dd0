/*
 * One step of a hook's run, with its status, kept in HookResult.HookResultSteps.
 */
using System;

namespace PRIVITIA.Welfare.Common
{
    [Serializable]
    public class HookResultStep
    {
        public String Step { get; set; }
        public bool Status { get; set; }
        public String StatusText { get; set; }
    }
}
