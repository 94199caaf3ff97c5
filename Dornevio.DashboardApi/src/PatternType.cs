/*
 * How an ignore pattern is matched. It is sent by its name.
 */
namespace Dornevio.DashboardApi
{
    public enum PatternType
    {
        Name = 0,
        Path,
        Regex
    }
}
