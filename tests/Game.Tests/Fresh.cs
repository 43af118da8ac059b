using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The game keeps its state in statics, as a Unity game does. Each test runs its body in a fresh load
// of the game, the stand-ins and this assembly, as a new launch of the program would; the saved data
// folder is the test's own unless it passes one.
public static class Fresh
{
    sealed class Launch : AssemblyLoadContext
    {
        static readonly string[] own = { "Game", "Stubs", "Host", "Game.Tests" };

        public Launch() : base(isCollectible: true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            if (Array.IndexOf(own, name.Name) < 0)
            {
                return null;
            }
            return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }

    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // The body must capture nothing: it runs as the same method of the fresh load.
    public static void Run(Action body, string dataFolder = null)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataFolder ?? NewDataFolder());
        var launch = new Launch();
        try
        {
            Assembly tests = launch.LoadFromAssemblyName(new AssemblyName("Game.Tests"));
            MethodBase method = tests.ManifestModule.ResolveMethod(body.Method.MetadataToken);
            object target = method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType, true);
            method.Invoke(target, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            launch.Unload();
        }
    }
}
