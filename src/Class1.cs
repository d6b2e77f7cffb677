/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace lorlatro.AutoManager
{
    public class Class1
    {
        public Class1()
        {
        }
    }
}
