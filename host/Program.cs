using System;

class Program
{
    static void Main()
    {
        GameHost.Boot();
        string line;
        while ((line = Console.ReadLine()) != null && GameHost.Execute(line, Console.Out))
        {
        }
        GameHost.Quit();
    }
}
