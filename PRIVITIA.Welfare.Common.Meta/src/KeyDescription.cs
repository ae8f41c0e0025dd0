using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;

namespace PRIVITIA.Welfare.Common.Meta
{
}
