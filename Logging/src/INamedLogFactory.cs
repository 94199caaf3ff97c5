/*
 * Declares creation of plain and dedicated named text logs, each with four overloads that take the
 * log name plus a file target: a full file name, a location and file name, those with an id, or
 * those with an id and a separator character.
 */
namespace Logging
{

    public interface INamedLogFactory
    {
        INamedTextLog CreateNamedTextLog(string name, string fullFileName);
        INamedTextLog CreateNamedTextLog(string name, string location, string fileName);
        INamedTextLog CreateNamedTextLog(string name, string id, string location, string fileName);
        INamedTextLog CreateNamedTextLog(string name, char separator, string id, string location, string fileName);
        INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string location, string fileName);
        INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string fullFileName);
        INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string id, string location, string fileName);
        INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, char separator, string id, string location, string fileName);
    }
}
