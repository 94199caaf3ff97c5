// Added: the tables import Utilities.System, a namespace of an older Utilities that no file declares; declared
// empty here so those usings resolve.
namespace Utilities.System
{
}
