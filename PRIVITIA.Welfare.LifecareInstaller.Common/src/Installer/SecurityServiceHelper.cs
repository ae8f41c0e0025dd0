using System.Linq;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.Common.TSS.Exceptions;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
public static class SecurityServiceHelper
{
public static SecurityService GetSecurityService(string nameServiceAddress, string tssDomain)
{
    var nameService = new NameService(new[]
    {
        new TnsServerAddress
        {
            Address = nameServiceAddress
        }
    });

    var tssServer = nameService.Lookup("tss", string.Empty).FirstOrDefault();

    var tnsServerAddress = tssServer == null
                               ? GetTssServerWithPort(nameServiceAddress)
                               : tssServer.ServiceAddress;

    return new SecurityService(tnsServerAddress.Host, tnsServerAddress.Port, tssDomain);
}

public static ISecurityObject CreateOrOpenObject(
    this ISecurityService securityService,
    string id,
    SecurityObjectType type,
    OpenAttribute attribute)
{
    try
    {
        return securityService.OpenObject(id, type, attribute);
    }
    catch (TssOpenException)
    {
        //  A simple read only open only returns errors as exceptions, not as an errmsg attribute
        //  This is why we need to use try catch
        return securityService.CreateObject(id, type);
    }
}

public static bool IsObject(
    this ISecurityService securityService,
    string id,
    SecurityObjectType type,
    OpenAttribute attribute)
{
    try
    {
        using (securityService.OpenObject(id, type, attribute))
        {
            return true;
        }
    }
    catch (TssOpenException)
    {
        //  A simple read only open only returns errors as exceptions, not as an errmsg attribute
        //  This is why we need to use try catch
        return false;
    }
}

public static bool HasContainment(
    this ISecurityService securityService,
    string objectId,
    SecurityObjectType objectType,
    string containmentId,
    SecurityObjectType containmentType,
    EnumAttribute containmentAttribute)
{
    try
    {
        using var securityObject = securityService.OpenObject(objectId, objectType, OpenAttribute.ReadOnly);

        return securityObject.HasContainment(containmentId, containmentType, containmentAttribute);
    }
    catch (TssOpenException)
    {
        //  A simple read only open only returns errors as exceptions, not as an errmsg attribute
        //  This is why we need to use try catch
        return false;
    }
}

public static bool HasContainment(
    this ISecurityObject securityObject,
    string containmentId,
    SecurityObjectType containmentType,
    EnumAttribute containmentAttribute)
{
    try
    {
        var containments = securityObject.GetContainments(containmentId, containmentType, containmentAttribute);

        return containments.ToList().Count > 0;
    }
    catch (TssOpenException)
    {
        return false;
    }
}

private static TnsServerAddress GetTssServerWithPort(string serverAddress)
{
    if (!serverAddress.Contains(":"))
    {
        serverAddress += ":" + SecurityService.DefaultPort; //That's the default port for TSS
    }

    return new TnsServerAddress
    {
        Address = serverAddress
    };
}
}
}
