using PRIVITIA.Welfare.Common.Contracts.Feature.V1;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    public static class FeatureResultExtensions
    {
        /// <summary>
        /// Adds the other result to this one: it succeeds only if both did; messages and logs follow in order.
        /// </summary>
        public static void Merge(this FeatureResult result, FeatureResult other)
        {
            if (other == null)
            {
                return;
            }
            result.Success = result.Success && other.Success;
            result.Messages.AddRange(other.Messages);
            if (!string.IsNullOrEmpty(other.Log))
            {
                result.Log = string.IsNullOrEmpty(result.Log) ? other.Log : result.Log + System.Environment.NewLine + other.Log;
            }
        }
    }
}
