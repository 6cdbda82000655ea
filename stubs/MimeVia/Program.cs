// Stand-in for MimeVia.exe, the application the launcher ships, which is not in this
// repository: it prints its working directory and then each argument, one a line.
using System;

internal static class Program
{
    private static void Main(string[] args)
    {
        Console.WriteLine(Environment.CurrentDirectory);
        foreach (string arg in args)
        {
            Console.WriteLine(arg);
        }
    }
}
