/*
 * Plain record of an IIS application: its site, application path, application pool and physical
 * path.
 */
namespace WE.Deploy.Entities;

public class IisApp
{
    public string Site { get; set; }
    public string ApplicationPath { get; set; }
    public string ApplicationPool { get; set; }
    public string PhysicalPath { get; set; }
}
