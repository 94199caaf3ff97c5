/*
 * Contract for refreshing Explorer views, for one path or for all of them.
 */
namespace Utilities.Interfaces
{
    public interface ISendMessage
    {
        
        void RefreshExplorerDrivers(string path);
        
        void RefreshExplorer(string path);

        void RefreshExplorer();
    }
}
