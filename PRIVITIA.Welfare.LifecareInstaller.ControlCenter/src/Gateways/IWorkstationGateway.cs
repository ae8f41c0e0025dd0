/*
 * Lists TSS workstations and adds a batch of them, with AddWorkstations reporting success as a
 * boolean.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public interface IWorkstationGateway
    {
        IEnumerable<TssWorkstation> GetWorkstations();
        bool AddWorkstations(IEnumerable<TssWorkstation> workstations);
    }
}
