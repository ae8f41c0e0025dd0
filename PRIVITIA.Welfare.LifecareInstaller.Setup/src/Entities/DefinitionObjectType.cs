/*
 * Flags of definition object kinds; each value is a distinct power of two, so kinds can be
 * combined bitwise.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    [Flags]
    public enum DefinitionObjectType
    {
        File = 1,
        Register = 2,
        FlowModule = 4,
        WindowsService = 8,
        XtensionApp = 16,
        Web = 32,
        Batch = 64,
        Application = 128,
        Database = 256,
        Import = 512
    }
}
