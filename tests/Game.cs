using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the example on a data folder, in its own load context: the scripts' statics start
/// afresh as in a new process. Commands go in as the README's; what is printed comes back.
/// </summary>
sealed class Game
{
    public const string BOOT = "frames 130";
    static readonly string[] OWN = { "Example", "Game", "UnityStubs" };

    sealed class Context : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            return OWN.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }

    readonly Context m_Context = new Context();
    public readonly string Data;

    public Game(string data = null) { Data = data ?? Directory.CreateTempSubdirectory("game").FullName; }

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

    const BindingFlags ANY = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>A static field or property of the running game.</summary>
    public dynamic Static(string type, string member)
    {
        Type t = Type(type);
        FieldInfo f = t.GetField(member, ANY);
        return f != null ? f.GetValue(null) : t.GetProperty(member, ANY).GetValue(null);
    }

    public static dynamic Field(object target, string field)
    {
        return target.GetType().GetField(field, ANY).GetValue(target);
    }

    public object Call(string type, string method, params object[] args)
    {
        return Type(type).GetMethod(method, ANY).Invoke(null, args);
    }

    public object New(string type, params object[] args) { return Activator.CreateInstance(Type(type), args); }

    /// <summary>The components of a type on the scene's objects.</summary>
    public List<dynamic> All(string type)
    {
        IEnumerable<object> all = (IEnumerable<object>)Type("UnityEngine.Host").GetMethod("All").MakeGenericMethod(Type(type)).Invoke(null, null);
        return all.Cast<dynamic>().ToList();
    }

    public dynamic Component(string obj, string type)
    {
        dynamic go = Call("Program", "Find", obj);
        return All(type).First(c => c.gameObject == go);
    }

    /// <summary>The save file as the game reads it.</summary>
    public UnitData Saved()
    {
        return JsonConvert.DeserializeObject<UnitData>(new SaveDataManager().LoadDataFile(Path.Combine(Data, "Data.db")));
    }

    public void Save(UnitData data) { SaveDataManager.SaveFile(Path.Combine(Data, "Data.db"), data); }

    /// <summary>A map file for the stage: each line's blocks.</summary>
    public void Map(int stage, int lines, Func<int, int[]> line)
    {
        Directory.CreateDirectory(Path.Combine(Data, "Map"));
        Dictionary<int, object> map = Enumerable.Range(0, lines).ToDictionary(i => i, i => (object)new { nBlock = line(i) });
        File.WriteAllText(Path.Combine(Data, "Map", "JumpMap_" + stage + ".txt"), JsonConvert.SerializeObject(map), System.Text.Encoding.Unicode);
    }

    /// <summary>How many printed lines hold the text.</summary>
    public static int Count(string text, string part) { return text.Split('\n').Count(l => l.Contains(part)); }

    /// <summary>A ring with one gap, in slot 0, or none.</summary>
    public static int[] Ring(bool gap, int fill = 1)
    {
        int[] ring = Enumerable.Repeat(fill, 10).ToArray();
        if (gap)
            ring[0] = 0;
        return ring;
    }
}
