// The auto-service host's part: calls each named job S_…(ref string rMsg) of AutoServiceManager
// and prints its result and rMsg.
using System;
using System.Reflection;
using System.Text;
using lorlatro.AutoManager;

namespace AutoServiceHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            int failed = 0;
            foreach (string name in args)
            {
                // GetMethod matches only public static methods, by exact case-sensitive name, and
                // throws AmbiguousMatchException if the name is overloaded.
                MethodInfo job = typeof(AutoServiceManager).GetMethod(name, BindingFlags.Public | BindingFlags.Static);
                if (job == null)
                {
                    Console.WriteLine(name + ": no such job");
                    failed++;
                    continue;
                }
                // This one-element array carries the ref string: Invoke writes the job's final
                // rMsg back into parameters[0], which is then printed.
                object[] parameters = { "" };
                bool result = (bool)job.Invoke(null, parameters);
                Console.WriteLine(name + ": " + result + " " + parameters[0]);
                if (!result) failed++;
            }
            // The exit code counts unknown and false-returning jobs, e.g. three names with one
            // unknown and one false give 2.
            return failed;
        }
    }
}
