/*
 * Selects which of the two databases, local or roaming, a query targets.
 */
namespace BelnoZo.Upgrade.Upgrades
{
    enum DatabaseType
    {
        Local,
        Roaming
    }
}
