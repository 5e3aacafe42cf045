// The start's scene stand-ins: reads the compact text files in Scenes/ and builds GameObjects through
// the engine API, in place of Unity's scene and prefab files (no art, only what the scripts look up).
//
// One object a line; indentation gives the hierarchy; a line starting with '#' is a comment.
//   NAME [@x,y[,z]] [: TOKEN ...]     an object, at that local position (default 0,0,0)
//   = NAME                             a copy of template NAME (a root object of Popups.txt)
// TOKENs, in order:
//   inactive        the object starts inactive
//   tag=T, layer=N  the object's tag / layer (before its first component)
//   +GEN            children made in code, after the listed ones: "slots" (board slots 0..94),
//                   "icons" (icon slots 1..54)
//   TYPE            adds the component of that type name (game, NGUI, UnityEngine)
//   member=value    sets a field or property (any visibility) of the component before it; a value
//                   is a number, true/false, a text ("quoted" when it has spaces) or a vector x,y[,z]
// Title_Ad.txt and Game_Ad.txt are scenes (each root line a root object), Popups.txt the templates,
// Prefabs.txt the Resources prefabs (each root line registered at its path, named by its last part).
// A scene's roots are built inactive and activated in file order once all are built, so Awake and
// OnEnable run on a complete scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public static class SceneData
{
    class Node { public string Name, Pos, Include; public List<string> Tokens = new List<string>(); public List<Node> Children = new List<Node>(); }

    static readonly Dictionary<string, Node> templates = new Dictionary<string, Node>();
    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>Reads the folder's files and registers the scenes and prefabs with the engine.</summary>
    public static void Register(string folder)
    {
        foreach (Node n in Parse(File.ReadAllText(Path.Combine(folder, "Popups.txt")))) templates[n.Name] = n;
        foreach (Node n in Parse(File.ReadAllText(Path.Combine(folder, "Prefabs.txt"))))
        {
            Node node = n;
            Engine.RegisterPrefab(n.Name, () => { bool active; GameObject go = Build(node, null, out active); go.SetActive(active); return go; });
        }
        foreach (string scene in new[] { "Title_Ad", "Game_Ad" })
        {
            List<Node> roots = Parse(File.ReadAllText(Path.Combine(folder, scene + ".txt")));
            Engine.RegisterScene(scene, () => LoadScene(roots));
        }
    }

    static void LoadScene(List<Node> roots)
    {
        var built = new List<KeyValuePair<GameObject, bool>>();
        foreach (Node n in roots) { bool active; GameObject go = Build(n, null, out active); built.Add(new KeyValuePair<GameObject, bool>(go, active)); }
        foreach (var b in built) if (b.Value) b.Key.SetActive(true);
    }

    static List<Node> Parse(string text)
    {
        var roots = new List<Node>();
        var open = new List<KeyValuePair<int, Node>>();
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.TrimEnd('\r', ' ', '\t'), t = line.Trim();
            if (t.Length == 0 || t[0] == '#') continue;
            int indent = line.Length - line.TrimStart().Length;
            var n = new Node();
            if (t[0] == '=') n.Include = t.Substring(1).Trim();
            else
            {
                int colon = t.IndexOf(':');
                string head = colon < 0 ? t : t.Substring(0, colon);
                if (colon >= 0) n.Tokens = Regex.Matches(t.Substring(colon + 1), "(?:[^\\s\"]+|\"[^\"]*\")+").Select(m => m.Value).ToList();
                int at = head.IndexOf('@');
                n.Name = (at < 0 ? head : head.Substring(0, at)).Trim();
                if (at >= 0) n.Pos = head.Substring(at + 1).Trim();
            }
            while (open.Count > 0 && open[open.Count - 1].Key >= indent) open.RemoveAt(open.Count - 1);
            if (open.Count == 0) roots.Add(n); else open[open.Count - 1].Value.Children.Add(n);
            open.Add(new KeyValuePair<int, Node>(indent, n));
        }
        return roots;
    }

    /// <summary>Builds a node under parent. A root is returned inactive, with its wanted state in active.</summary>
    static GameObject Build(Node n, Transform parent, out bool active)
    {
        if (n.Include != null)
        {
            if (!templates.ContainsKey(n.Include)) throw new Exception("Scenes: no template " + n.Include);
            return Build(templates[n.Include], parent, out active);
        }
        var go = new GameObject(n.Name.Substring(n.Name.LastIndexOf('/') + 1));
        if (parent == null) go.SetActive(false); else go.transform.parent = parent;
        go.transform.localPosition = n.Pos == null ? Vector3.zero : (Vector3)Value(n.Pos, typeof(Vector3));
        active = true;
        Component last = null;
        var generated = new List<string>();
        foreach (string tok in n.Tokens)
        {
            int eq = tok.IndexOf('=');
            if (tok == "inactive") active = false;
            else if (tok[0] == '+') generated.Add(Generate(tok.Substring(1)));
            else if (eq > 0)
            {
                string key = tok.Substring(0, eq), val = tok.Substring(eq + 1).Trim('"');
                if (last != null) SetMember(last, key, val);
                else if (key == "tag") go.tag = val;
                else if (key == "layer") go.layer = int.Parse(val);
                else throw new Exception("Scenes: " + n.Name + ": " + tok + " before any component");
            }
            else last = AddComponent(go, tok);
        }
        foreach (Node c in n.Children.Concat(generated.SelectMany(Parse)))
        {
            bool a;
            GameObject child = Build(c, go.transform, out a);
            if (!a) child.SetActive(false);
        }
        return go;
    }

    /// <summary>Generated children, as lines of the same format.</summary>
    static string Generate(string name)
    {
        var s = new System.Text.StringBuilder();
        if (name == "slots")
            for (int i = 0; i < 95; i++) s.AppendLine($"{i} @{(i % 19 - 9) * 80},{(2 - i / 19) * 110 + 60}");
        else if (name == "icons")
            for (int i = 1; i <= 54; i++)
                s.AppendLine($"{i} @{-400 + (i - 1) % 9 * 100},{250 - (i - 1) / 9 * 100} : BoxCollider size=90,90 UIToggle group=2")
                 .AppendLine("  lock\n    off\n      spriteIcon : UISprite")
                 .AppendLine("  unlock\n    off\n      spriteIcon : UISprite\n    on : inactive\n      spriteIcon : UISprite");
        else throw new Exception("Scenes: no generator " + name);
        return s.ToString();
    }

    static Component AddComponent(GameObject go, string typeName)
    {
        if (types.Count == 0)
            foreach (Assembly a in new[] { typeof(GameController).Assembly, typeof(GameObject).Assembly })
                foreach (Type t in a.GetTypes())
                    if (typeof(Component).IsAssignableFrom(t) && !types.ContainsKey(t.Name)) types[t.Name] = t;
        Type type;
        if (!types.TryGetValue(typeName, out type)) throw new Exception("Scenes: no component type " + typeName);
        MethodInfo add = typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethodDefinition && m.GetParameters().Length == 0);
        return (Component)add.MakeGenericMethod(type).Invoke(go, null);
    }

    static void SetMember(object target, string name, string value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, All);
            if (f != null) { f.SetValue(target, Value(value, f.FieldType)); return; }
            PropertyInfo p = t.GetProperty(name, All);
            if (p != null && p.CanWrite) { p.SetValue(target, Value(value, p.PropertyType)); return; }
        }
        throw new Exception("Scenes: " + target.GetType().Name + " has no member " + name);
    }

    static object Value(string s, Type type)
    {
        if (type == typeof(Vector3) || type == typeof(Vector2))
        {
            float[] v = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
            return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
        }
        if (type.IsEnum) return Enum.Parse(type, s);
        return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }
}
