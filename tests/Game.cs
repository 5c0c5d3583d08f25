using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the example in a new data folder, in its own load context: the scripts' statics
/// start afresh as in a new process. Commands go in as the README's; what is printed comes back.
/// </summary>
sealed class Game
{
    static readonly string[] OWN = { "Example", "Game", "UnityStubs" };

    sealed class Context : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            return OWN.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }

    readonly Context m_Context = new Context();
    public readonly string Data = Directory.CreateTempSubdirectory("game").FullName;

    public string Start(params string[] args)
    {
        return Capture(() => Call("Program", "Start", (object)new[] { "--data", Data, "--seed", "1" }.Concat(args).ToArray()));
    }

    /// <summary>Runs the commands, one a line; what they printed.</summary>
    public string Run(string commands)
    {
        return Capture(() =>
        {
            foreach (string line in commands.Split('\n'))
                Call("Program", "Run", line.Trim());
        });
    }

    static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.DoesNotContain("Exception", output.ToString());
        return output.ToString();
    }

    Type Type(string name)
    {
        return OWN.Select(a => m_Context.LoadFromAssemblyName(new AssemblyName(a)).GetType(name)).First(t => t != null);
    }

    const BindingFlags ANY = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>A static field or property of the running game.</summary>
    public dynamic Static(string type, string member)
    {
        Type t = Type(type);
        FieldInfo f = t.GetField(member, ANY);
        return f != null ? f.GetValue(null) : t.GetProperty(member, ANY).GetValue(null);
    }

    public object Call(string type, string method, params object[] args)
    {
        return Type(type).GetMethod(method, ANY).Invoke(null, args);
    }
}
