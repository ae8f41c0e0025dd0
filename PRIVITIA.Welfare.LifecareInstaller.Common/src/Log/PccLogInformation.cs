/*
 * Locates the Pcc log table and gives the product code used in export file names.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
  public class PccLogInformation
  {
    public string Database { get; set; }
    public string Schema { get; set; }
    public string ProductCode { get; set; }
    public string LogTable { get; set; }
  }
}
