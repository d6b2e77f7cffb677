// Stand-in for the maker's cache library CacheLibrary: ManagerBase only creates a CacheLib.
namespace CacheLibrary
{
    public class CacheLib
    {
    }
}
