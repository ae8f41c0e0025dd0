/*
 * Settable properties describing one service: its names, file, account name and password, a
 * delayed-start flag, three restart delays, and a failure-count reset interval, named in seconds.
 */
using System;
using System.Security.Principal;
using Microsoft.Web.Administration;
using static System.String;

namespace WE.Deploy
{
    public class ServiceConfig
    {
        public string ServiceName { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public string ServiceUser { get; set; }
        public string ServicePassword { get; set; }
        public bool DelayedStart { get; set; }
        public int Restart1DelaySeconds { get; set; }
        public int Restart2DelaySeconds { get; set; }
        public int Restart3DelaySeconds { get; set; }
        public int ResetFailCountAfterSeconds { get; set; }
    }
}
