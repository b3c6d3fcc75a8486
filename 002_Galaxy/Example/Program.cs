using System;
using Galaxy;

// Signs a player in with the login and password given on the command line and prints who they are.
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: Example LOGIN PASSWORD");
            return 2;
        }
        GalaxyAPI.Init();
        GalaxyAPI.SignIn(args[0], args[1]);
        GalaxyAPI.ProcessData();
        Console.WriteLine("signed in: " + GalaxyAPI.SignedIn());
        Console.WriteLine("player id: " + GalaxyAPI.GetPlayerId());
        Console.WriteLine("player name: " + GalaxyAPI.GetPlayerName());
        GalaxyAPI.Shutdown();
        return 0;
    }
}
