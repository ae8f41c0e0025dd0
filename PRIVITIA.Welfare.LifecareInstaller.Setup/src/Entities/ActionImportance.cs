/*
 * Three importance levels for an action, ordered Critical, Important, Normal.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public enum ActionImportance
    {
        Critical,
        Important,
        Normal
    }
}
