// The start: builds the scene, runs its frames, reports the unit's contacts with the tower and turns
// the commands on standard input into the taps, drags, keys and text a player gives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    public const string IDENTIFIER = "com.example.tower";

    public static void Main(string[] args)
    {
        Start(args);
        string line;
        while ((line = Console.ReadLine()) != null && Run(line))
        {
        }
    }

    /// <summary>Options: --data DIR, --seed N, mapedit.</summary>
    public static void Start(string[] args)
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        int data = Array.IndexOf(args, "--data"), seed = Array.IndexOf(args, "--seed");
        Host.Start(data >= 0 ? args[data + 1] : "data", IDENTIFIER);
        if (seed >= 0)
            UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
        Host.Moved = Contact;
        if (args.Contains("mapedit"))
        {
            Host.Load(Scene.MapEdit());
            // What the editor window does when it opens.
            GameObject.Find("MapEditManager").GetComponent<MapEditManager>().Init();
        }
        else
        {
            Host.Load(Scene.Game(), typeof(GPSManager), typeof(SaveDataManager), typeof(UserLogDataManager), typeof(DataManager),
                typeof(DeveloperPage), typeof(LoadMapData), typeof(GameManger), typeof(OptionScene));
        }
    }

    // The unit stands on the +z side of the tower: a falling rigidbody lands on the enabled collider
    // of a ring's block that it crosses, in the slot that faces +z (world y rotation 0, within 18 degrees).
    static void Contact(Rigidbody body, Vector3 from)
    {
        Vector3 to = body.transform.position;
        Collider hit = null;
        foreach (Collider c in Host.All<Collider>())
        {
            float y = c.transform.position.y, yaw = (c.transform.eulerAngles.y + 18f) % 360f;
            if (c.enabled && c.gameObject.activeInHierarchy && from.y >= y && to.y < y && yaw < 36f
                && c.transform.parent != null && c.transform.parent.parent != null && c.transform.parent.parent.GetComponent<LineData>() != null
                && (hit == null || y > hit.transform.position.y))
                hit = c;
        }
        if (hit == null)
            return;
        Vector3 point = new Vector3(to.x, hit.transform.position.y, to.z);
        body.transform.position = point;
        body.gameObject.SendMessage("OnCollisionEnter", new Collision(hit.gameObject, point));
    }

    /// <summary>An object's name (the first active one, else the first), NAME#N (the Nth of that name in the order made) or a path a/b.</summary>
    static GameObject Find(string path)
    {
        string[] names = path.Split('/'), first = names[0].Split('#');
        List<GameObject> all = Host.All<Transform>().Select(t => t.gameObject).Where(g => g.name == first[0]).ToList();
        GameObject go = first.Length > 1 ? all.ElementAtOrDefault(int.Parse(first[1]) - 1) : all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
        for (int i = 1; i < names.Length && go != null; i++)
        {
            Transform t = go.transform;
            go = Enumerable.Range(0, t.childCount).Select(t.GetChild).FirstOrDefault(c => c.name == names[i])?.gameObject;
        }
        if (go == null)
            throw new ArgumentException("no object " + path);
        return go;
    }

    static object Convert(string arg, Type type)
    {
        if (type == typeof(GameObject))
            return Find(arg);
        if (type == typeof(Transform))
            return Find(arg).transform;
        if (type.IsEnum)
            return Enum.Parse(type, arg);
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Runs one command; false at quit.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        try
        {
            switch (words[0])
            {
                case "quit":
                    return false;
                case "frames":
                    for (int i = int.Parse(words[1]); i > 0; i--)
                        Host.Frame();
                    break;
                case "send":
                    Send(Find(words[1]), words[2], words.Skip(3).ToArray());
                    break;
                case "set":
                    Set(Find(words[1]), words[2], words[3]);
                    break;
                case "drag":
                    Find(words[1]).SendMessage("OnDrag", new Vector2(float.Parse(words[2]), words.Length > 3 ? float.Parse(words[3]) : 0f));
                    break;
                case "type":
                    Find(words[1]).GetComponent<UIInput>().value = string.Join(" ", words.Skip(2));
                    break;
                case "key":
                    Host.KeyDown(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "mouse":
                    Host.Mouse(words[1] != "up", words[1] == "down", words.Length > 2 ? float.Parse(words[2]) : Input.mousePosition.y);
                    break;
                case "install":
                    AndroidNativeUtility.InstalledPackages.Add(words[1]);
                    break;
                case "show":
                    foreach (GameObject go in words.Length > 1 ? new[] { Find(words[1]) } : Host.All<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray())
                        Show(go);
                    break;
                default:
                    Console.WriteLine("unknown command " + words[0]);
                    break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is InvalidCastException)
        {
            Console.WriteLine("error: " + e.Message);
        }
        catch (Exception e)
        {
            Host.Print(e);
        }
        return true;
    }

    // What a tap or an NGUI button does: the method on the components of the object, whatever its access.
    static void Send(GameObject go, string method, string[] args)
    {
        bool found = false;
        foreach (Component c in go.GetComponents<Component>())
        {
            MethodInfo m = Host.Message(c.GetType(), method);
            if (m == null)
                continue;
            found = true;
            object[] values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            object result = Host.Call(c, method, values);
            if (m.ReturnType != typeof(void))
                Console.WriteLine(method + " => " + result);
        }
        if (!found)
            Console.WriteLine("no " + method + " on " + go.name);
    }

    // What the editor's inspector does: sets a public field of a component of the object.
    static void Set(GameObject go, string field, string value)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            FieldInfo f = c.GetType().GetField(field);
            if (f == null)
                continue;
            f.SetValue(c, Convert(value, f.FieldType));
            return;
        }
        throw new ArgumentException("no field " + field + " on " + go.name);
    }

    // One line for each active object that has a label, a sprite or a slider.
    static void Show(GameObject go)
    {
        if (!go.activeInHierarchy)
            return;
        UILabel label = go.GetComponent<UILabel>();
        UISprite sprite = go.GetComponent<UISprite>();
        UISlider slider = go.GetComponent<UISlider>();
        if (label != null)
            Console.WriteLine(go.name + " \"" + label.text + "\"" + (label.color.Equals(Color.white) ? "" : " " + label.color));
        if (sprite != null)
            Console.WriteLine(go.name + " sprite " + sprite.spriteName + (sprite.fillAmount < 1f ? " fill " + sprite.fillAmount.ToString("F2") : ""));
        if (slider != null)
            Console.WriteLine(go.name + " value " + slider.value.ToString("F2"));
        for (int i = 0; i < go.transform.childCount; i++)
            Show(go.transform.GetChild(i).gameObject);
    }
}
