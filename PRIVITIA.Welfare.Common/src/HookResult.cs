/*
 * A serializable record of one named hook's outcome: a status flag, optional text, and an ordered
 * list of step results filled through AddHookResultStep. The list is created together with the
 * object, and both constructors leave it empty.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common
{
    [Serializable]
    public class HookResult
    {
        public String Hook
        {
            get { return m_hook; }
            set { m_hook = value; }
        }
        public bool Status
        {
            get { return m_status; }
            set { m_status = value; }
        }
        public String StatusText
        {
            get { return m_statusText; }
            set { m_statusText = value; }
        }
        /// <summary>
        /// There is no setter, so the list instance never changes; callers can still add to or
        /// clear it directly through this property.
        /// </summary>
        public List<HookResultStep> HookResultSteps
        {
            get { return m_hookResultSteps; }
        }
        String m_hook = "";
        bool m_status = false;
        String m_statusText = "";
        List<HookResultStep> m_hookResultSteps = new List<HookResultStep>();

        public HookResult(String hook, bool status)
        {
            m_hook = hook;
            m_status = status;
        }

        public HookResult(String hook, bool status, String statusText)
        {
            m_hook = hook;
            m_status = status;
            m_statusText = statusText;
        }

        public void AddHookResultStep(HookResultStep step)
        {
            m_hookResultSteps.Add(step);
        }
    }
}
