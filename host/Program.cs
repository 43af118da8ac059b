using System;

class Program
{
    static void Main()
    {
        GameHost.Boot();
        string line;
        while ((line = Console.ReadLine()) != null && Run(line))
        {
        }
        GameHost.Quit();
    }

    // A typed "\n" (as a plain `echo "wait 1\nshow"` passes it) separates commands on one line too.
    static bool Run(string line)
    {
        foreach (string command in line.Split("\\n"))
        {
            if (!GameHost.Execute(command, Console.Out))
            {
                return false;
            }
        }
        return true;
    }
}
