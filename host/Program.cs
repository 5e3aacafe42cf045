// The start: does Unity's part and no more. Sets up the engine stand-in, registers the scene and
// prefab stand-ins (Scenes/*.txt, see SceneData.cs), loads "Title_Ad", runs a first frame, then reads
// commands from standard input, one a line, until the end of input or Application.Quit.
//
// Settings (environment): RUMMY_SERVER_HOST (ranking server, overrides NetworkConnectionController.
// SERVER_HOST), RUMMY_DATA_DIR (persistentDataPath, default ~/.rummy; Player.log is written there),
// RUMMY_SEED (seed for UnityEngine.Random), RUMMY_PLATFORM (Application.platform, a RuntimePlatform name
// such as Android; default LinuxPlayer). Screen 1600x900, 30 frames a second.
//
// Commands:
//   tap NAME        press and release at the centre of the collider of the active object NAME (a path
//                   "a/b" names b below a; a "(Clone)" suffix may be left out); of several, the topmost
//   press C R       pointer down on board column C, row R (numbers, may lie off the board)
//   move C R        pointer (still down) to column C, row R
//   release         pointer up where it is
//   drag NAME DX DY press on NAME, move by DX,DY pixels over a few frames, release
//   wait S          S seconds of frames (server replies included)
//   type TEXT       each character of TEXT (all after "type ", spaces too) appended to the topmost
//                   active UIInput's value, a frame each
//   key KEY         a key press (Return, Escape, ...) and a frame
//   show            what the screen shows (below)
// Pointer commands run a few frames so the events are dispatched. Blank lines and lines starting with
// '#' are skipped.
//
// Output, one item a line:
//   url: U                 Application.OpenURL(U) was called
//   ad: shown              an interstitial ad was shown
//   quit                   Application.Quit was called (the program then ends)
//   error: MESSAGE         a bad command, or a script's exception (each kind and place once; the
//                          details are in Player.log)
// "show" prints:
//   scene: NAME
//   [ROOT] FLAGS or [Popup UI/POPUP] FLAGS   a section for each active root object that has something
//                   to show, and for each open popup (bottom one first, top one last)
//     PATH FLAGS: TEXT   an active UILabel; PATH is below the section object, TEXT as set (NGUI colour
//                        codes such as [ff9898]...[-] kept, line breaks as \n)
//     PATH FLAGS         any other active object with a flag
//   [gui]   then the GUI.Label texts of the frame (the FPS overlay), indented
//   [board] then 5 rows of 19 cells, while the game's Block Panel is shown: R/G/B/K (colour) and
//           1..13, J a joker, a '*' suffix when the tile is in a set, ".." an empty slot
//   end
// FLAGS: [tap] an enabled collider, [disabled] a disabled one, [on]/[off] a toggle, #NAME a sprite's
// name, fill=F a sprite's fillAmount below 1, scale=S the x scale of a gauge ("spriteGage"),
// color=r,g,b,a a sprite or label colour other than white. The board's tiles and slots are left out of
// the sections. Example:
//   [Popup UI/Pause Panel]
//     labelTime: 00:12.40
//     btnSound [tap] [on]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    static int urlsSeen, adsSeen, errorsSeen;
    static readonly HashSet<string> errorsShown = new HashSet<string>();
    static Vector3 pointer;

    public static int Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string dataDir = Environment.GetEnvironmentVariable("RUMMY_DATA_DIR");
        if (string.IsNullOrEmpty(dataDir)) dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rummy");
        Directory.CreateDirectory(dataDir);
        Engine.PersistentDataPath = dataDir;
        Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        Engine.LogWriter = new StreamWriter(Path.Combine(dataDir, "Player.log"), false) { AutoFlush = true };
        Screen.SetResolution(1600, 900, false);
        string seed = Environment.GetEnvironmentVariable("RUMMY_SEED");
        if (!string.IsNullOrEmpty(seed)) UnityEngine.Random.InitState(int.Parse(seed));
        string host = Environment.GetEnvironmentVariable("RUMMY_SERVER_HOST");
        if (!string.IsNullOrEmpty(host)) NetworkConnectionController.SERVER_HOST = host.EndsWith("/") ? host : host + "/";
        string platform = Environment.GetEnvironmentVariable("RUMMY_PLATFORM");
        if (!string.IsNullOrEmpty(platform)) Engine.Platform = Enum.Parse<RuntimePlatform>(platform);

        SceneData.Register(Path.Combine(AppContext.BaseDirectory, "Scenes"));
        Application.LoadLevel("Title_Ad");
        Frame();
        Frame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.TrimEnd('\r').TrimStart();
            if (line.Trim().Length == 0 || line[0] == '#') continue;
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        Stop();
        return 0;
    }

    static void Run(string line)
    {
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line.Trim() : line.Substring(0, sp), text = sp < 0 ? "" : line.Substring(sp + 1), arg = text.Trim();
        string[] a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (cmd)
        {
            case "tap": { Vector3 p = Centre(Find(arg)); Pointer(p, false); Pointer(p, true); Pointer(p, false); break; }
            case "press": Pointer(Slot(a), false); Pointer(pointer, true); Frame(); break;
            case "move": Pointer(Slot(a), true); Frame(); break;
            case "release": Pointer(pointer, false); break;
            case "drag":
            {
                string name = string.Join(" ", a.Take(a.Length - 2));
                Vector3 p = Centre(Find(name)), d = new Vector3(Num(a[a.Length - 2]), Num(a[a.Length - 1]), 0);
                Pointer(p, false); Pointer(p, true);
                for (int i = 1; i <= 4; i++) Pointer(p + d * (i / 4f), true);
                Pointer(pointer, false);
                break;
            }
            case "wait": for (int i = Math.Max(1, (int)Math.Round(Num(arg) / Engine.FrameTime)); i > 0; i--) Frame(); break;
            case "type":
            {
                UIInput input = Everything().Where(g => g.GetComponent<UIInput>() != null).OrderBy(g => g.transform.position.z).Select(g => g.GetComponent<UIInput>()).FirstOrDefault();
                if (input == null) throw new Exception("no active input field");
                foreach (char c in text) { input.value = input.value + c; Frame(); }
                break;
            }
            case "key":
            {
                KeyCode key;
                if (!Enum.TryParse(arg, true, out key)) throw new Exception("unknown key " + arg);
                Engine.PressKey(key);
                Frame();
                break;
            }
            case "show": Show(); break;
            default: throw new Exception("unknown command " + cmd);
        }
    }

    // One frame, then what it did that the screen does not show.
    static void Frame()
    {
        try { Engine.Step(); }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            Engine.LogWriter.WriteLine(e);
        }
        for (; errorsSeen < Engine.Errors.Count; errorsSeen++)
        {
            Exception e = Engine.Errors[errorsSeen];
            var frames = new System.Diagnostics.StackTrace(e).GetFrames().Where(f => f.GetMethod() != null).ToList();
            var frame = frames.FirstOrDefault(f => f.GetMethod().DeclaringType?.Assembly == typeof(GameController).Assembly) ?? frames.FirstOrDefault();
            string where = frame == null ? "" : " in " + frame.GetMethod().DeclaringType?.Name + "." + frame.GetMethod().Name;
            if (errorsShown.Add(e.GetType().Name + where)) Console.WriteLine("error: " + e.GetType().Name + where + ": " + e.Message);
        }
        for (; urlsSeen < Engine.OpenedUrls.Count; urlsSeen++) Console.WriteLine("url: " + Engine.OpenedUrls[urlsSeen]);
        for (; adsSeen < GoogleMobileAds.Api.InterstitialAd.ShownCount; adsSeen++) Console.WriteLine("ad: shown");
        if (Engine.QuitRequested) { Console.WriteLine("quit"); Stop(); Environment.Exit(0); }
    }

    // Shuts down as Unity does on quit: every object destroyed (OnDestroy saves settings).
    static void Stop()
    {
        try { Engine.Reset(); } catch (Exception e) { Engine.LogWriter.WriteLine(e); }
        Engine.LogWriter.Flush();
    }

    static void Pointer(Vector3 screen, bool down) { pointer = screen; Engine.SetPointer(screen, down); Frame(); }

    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static Vector3 ToScreen(Vector3 world) { return new Vector3(world.x + Screen.width / 2f, world.y + Screen.height / 2f, 0); }

    // Board column C, row R: the slot layout of the game scene, extrapolated off the board.
    static Vector3 Slot(string[] a)
    {
        if (a.Length != 2) throw new Exception("expected: column row");
        return ToScreen(new Vector3((Num(a[0]) - 9) * 80, (2 - Num(a[1])) * 110 + 60, 0));
    }

    static Vector3 Centre(GameObject go)
    {
        BoxCollider c = go.GetComponent<BoxCollider>();
        Vector3 p = go.transform.position;
        if (c != null) { Vector3 s = go.transform.lossyScale; p += new Vector3(c.center.x * s.x, c.center.y * s.y, 0); }
        return ToScreen(p);
    }

    // Active objects, depth first in root order (later ones are drawn on top).
    static IEnumerable<GameObject> Everything()
    {
        var stack = new Stack<Transform>(Engine.Roots.Where(r => r.activeSelf).Select(r => r.transform).Reverse());
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t.gameObject;
            var children = new List<Transform>();
            foreach (Transform c in t) if (c.gameObject.activeSelf) children.Add(c);
            for (int i = children.Count - 1; i >= 0; i--) stack.Push(children[i]);
        }
    }

    static string BaseName(string n) { return n.EndsWith("(Clone)") ? n.Substring(0, n.Length - 7) : n; }

    static GameObject Find(string path)
    {
        string[] segs = path.Split('/');
        GameObject best = null;
        foreach (GameObject go in Everything())
        {
            Transform t = go.transform;
            int i = segs.Length - 1;
            for (; i >= 0 && t != null; i--, t = t.parent)
                if (t.name != segs[i] && BaseName(t.name) != segs[i]) break;
            if (i >= 0) continue;
            if (best == null || go.transform.position.z <= best.transform.position.z) best = go;
        }
        if (best == null) throw new Exception("no active object " + path);
        return best;
    }

    static void Show()
    {
        Console.WriteLine("scene: " + Engine.LoadedScene);
        foreach (GameObject root in Engine.Roots.ToList())
        {
            if (!root.activeSelf) continue;
            if (root.name == "Popup UI")
            {
                var open = new List<Transform>();
                foreach (Transform p in root.transform) if (p.gameObject.activeSelf) open.Add(p);
                foreach (Transform p in open.OrderByDescending(p => p.localPosition.z))
                    Section(root.name + "/" + p.name, p, true);
            }
            else Section(root.name, root.transform, false);
        }
        if (Engine.GuiLabels.Count > 0)
        {
            Console.WriteLine("[gui]");
            foreach (string g in Engine.GuiLabels) Console.WriteLine("  " + g);
        }
        Board();
        Console.WriteLine("end");
    }

    static void Section(string title, Transform t, bool always)
    {
        var lines = new List<string>();
        foreach (Transform c in t) Walk(c, c.name, lines);
        string own = Describe(t.gameObject, "", false);
        if (!always && lines.Count == 0 && own.Length == 0) return;
        Console.WriteLine("[" + title + "]" + own);
        foreach (string l in lines) Console.WriteLine("  " + l);
    }

    static void Walk(Transform t, string path, List<string> lines)
    {
        if (!t.gameObject.activeSelf || t.name == "Block Panel" || t.name == "Slot Position") return;
        string d = Describe(t.gameObject, path, true);
        if (d.Length > 0) lines.Add(d);
        foreach (Transform c in t) Walk(c, path + "/" + c.name, lines);
    }

    // "PATH FLAGS: TEXT", or "" when the object has nothing to show.
    static string Describe(GameObject go, string path, bool withLabel)
    {
        var parts = new List<string>();
        BoxCollider col = go.GetComponent<BoxCollider>();
        if (col != null && go.layer != 2 && col.size.x != 0 && col.size.y != 0) parts.Add(col.enabled ? "[tap]" : "[disabled]");
        UIToggle tog = go.GetComponent<UIToggle>();
        if (tog != null) parts.Add(tog.value ? "[on]" : "[off]");
        UISprite sp = go.GetComponent<UISprite>();
        if (sp != null && sp.enabled)
        {
            if (!string.IsNullOrEmpty(sp.spriteName)) parts.Add("#" + sp.spriteName);
            if (sp.fillAmount < 1f) parts.Add("fill=" + sp.fillAmount.ToString("0.00"));
            if (go.name == "spriteGage") parts.Add("scale=" + go.transform.localScale.x.ToString("0.00"));
            if (sp.color != Color.white) parts.Add("color=" + ColorText(sp.color));
        }
        UILabel label = withLabel ? go.GetComponent<UILabel>() : null;
        if (label != null && label.enabled && label.color != Color.white) parts.Add("color=" + ColorText(label.color));
        if (parts.Count == 0 && (label == null || !label.enabled)) return "";
        string s = (path + " " + string.Join(" ", parts)).TrimEnd();
        if (label != null && label.enabled) s += ": " + (label.text ?? "").Replace("\n", "\\n");
        return s;
    }

    static string ColorText(Color c) { return string.Join(",", new[] { c.r, c.g, c.b, c.a }.Select(f => f.ToString("0.##"))); }

    static void Board()
    {
        if (GameObject.Find("In Game UI") == null || GameObject.Find("Block Panel") == null) return;
        GameEntityManager m = GameEntityManager.instance;
        Console.WriteLine("[board]");
        for (int r = 0; r < m.ROW; r++)
        {
            var cells = new List<string>();
            for (int c = 0; c < m.COLUMN; c++)
            {
                RumiSlotEntity slot = m.GetSlot(c, r);
                RumiBlockEntity b = slot == null ? null : slot.mBlock;
                string cell = "..";
                if (b != null)
                    cell = (b.IsJokerBlock() ? "J" : "RGBK"[b.GetColor()] + (b.GetNumber() + 1).ToString()) + (b.IsBlockNotPartofSet() ? "" : "*");
                cells.Add(cell.PadRight(4));
            }
            Console.WriteLine("  " + string.Join(" ", cells).TrimEnd());
        }
    }
}
