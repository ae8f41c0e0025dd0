/*
 * A header name and value, used in IisAppConfig.HttpResponseHeaders.
 */
namespace WE.Deploy.Entities;

public class HttpResponseHeader
{
    public string Name { get; set; }
    public string Value { get; set; }
}
