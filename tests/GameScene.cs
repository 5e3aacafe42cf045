using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps process-wide singletons (Me, GameInfo, GameEntityManager...), so every in-process
// test runs in this one collection, one at a time.
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection { }

/// <summary>Runs coroutines (network requests) in the engine stand-in.</summary>
public class Runner : MonoBehaviour { }

static class GameScene
{
    static bool registered;

    /// <summary>No scene, an empty save folder, a new player, the game's tables loaded.</summary>
    public static void Reset()
    {
        if (!registered)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "rummy-tests-" + Environment.ProcessId);
            Screen.SetResolution(1600, 900, false);
            NetworkConnectionController.SERVER_HOST = "http://127.0.0.1:9/"; // never the address in the code
            SceneData.Register(Path.Combine(AppContext.BaseDirectory, "Scenes"));
            registered = true;
        }
        Engine.Reset();
        NetworkRequestController.instance.OnUpdate(null); // drops requests queued by an earlier test
        foreach (string f in Directory.GetFiles(Engine.PersistentDataPath)) File.Delete(f);
        DataSaver.instance.ResetUserData();
        GameInfo.instance.Initialize(new List<StageInfo>());
    }

    /// <summary>The game scene with the stage dealt, tutorial done.</summary>
    public static void Load(string stage)
    {
        Reset();
        Me.instance.currentTutorial = 2;
        Me.instance.lastPlayedStageId = stage;
        Application.LoadLevel("Game_Ad");
        Engine.Step(); // loads the scene: Awake deals
        Engine.Step(); // Start
    }

    public static RumiSlotEntity Slot(int x, int y) => GameEntityManager.instance.GetSlot(x, y);

    public static List<RumiSlotEntity> Occupied()
    {
        var m = GameEntityManager.instance;
        var list = new List<RumiSlotEntity>();
        for (int y = 0; y < m.ROW; y++)
            for (int x = 0; x < m.COLUMN; x++)
                if (Slot(x, y).mBlock != null) list.Add(Slot(x, y));
        return list;
    }

    /// <summary>Takes every tile off the board through the cursor (as a grab does).</summary>
    public static List<RumiBlockEntity> LiftAll()
    {
        var tiles = new List<RumiBlockEntity>();
        foreach (RumiSlotEntity s in Occupied()) { tiles.Add(s.mBlock); RumiCursorEntity.instance.GrabBlock(0, s); }
        return tiles;
    }

    /// <summary>Drops a tile on a slot as the end of its move does.</summary>
    public static void Drop(RumiBlockEntity b, RumiSlotEntity slot)
    {
        b.mSlot = slot;
        RumiCursorEntity.instance.PlaceBlock(b, slot);
    }

    /// <summary>A new tile: "R5" red 5 (R G B K = colours 0-3, r g b k = 4-7, the same colours), "J" a joker.</summary>
    public static RumiBlockEntity Tile(string spec)
    {
        bool joker = spec == "J";
        int color = joker ? 0 : "RGBKrgbk".IndexOf(spec[0]);
        GameObject go = Creater.Clone(Loader.LoadPrefab(joker ? "Prefabs/JokerBlock" : new[] { "Prefabs/RedBlock", "Prefabs/GreenBlock", "Prefabs/BlueBlock", "Prefabs/BlackBlock" }[color % 4]));
        go.transform.parent = GameObject.Find("Block Panel").transform;
        RumiBlockEntity b = go.GetComponent<RumiBlockEntity>();
        b.SetAnimationEntity();
        b.SetJoker(joker);
        b.Initialize(color, joker ? 0 : int.Parse(spec.Substring(1)) - 1, Vector3.zero);
        return b;
    }

    /// <summary>Places tiles of a layout ("R3 J R5") from column x of row y, without a set check.</summary>
    public static List<RumiBlockEntity> Place(string layout, int x = 0, int y = 0)
    {
        var tiles = layout.Split(' ').Select(Tile).ToList();
        foreach (RumiBlockEntity b in tiles) RumiCursorEntity.instance.PlaceInitialBlock(b, Slot(x++, y));
        return tiles;
    }

    /// <summary>Splits tiles into runs (one colour index, numbers in a row, a joker for a missing
    /// number, 3-5 long) and groups (one number, 3-4 colours), or null when they cannot be.</summary>
    public static List<List<RumiBlockEntity>> Sets(List<RumiBlockEntity> left)
    {
        RumiBlockEntity t = left.Where(b => !b.IsJokerBlock()).OrderBy(b => b.GetNumber()).FirstOrDefault();
        if (t == null) return left.Count == 0 ? new List<List<RumiBlockEntity>>() : null;
        var options = new List<List<RumiBlockEntity>>();
        var run = new List<RumiBlockEntity> { t };
        for (int k = 1; k < 5 && t.GetNumber() + k < 13; k++)
        {
            RumiBlockEntity next = left.FirstOrDefault(b => !b.IsJokerBlock() && b.GetColorIndex() == t.GetColorIndex() && b.GetNumber() == t.GetNumber() + k)
                ?? left.FirstOrDefault(b => b.IsJokerBlock() && !run.Contains(b));
            if (next == null) break;
            run.Add(next);
            if (run.Count >= 3) options.Add(run.ToList());
        }
        var same = left.Where(b => b != t && !b.IsJokerBlock() && b.GetNumber() == t.GetNumber()).ToList();
        for (int mask = 1; mask < 1 << same.Count; mask++)
        {
            var g = same.Where((b, i) => (mask >> i & 1) == 1).Prepend(t).ToList();
            if (g.Count <= 4 && g.Count >= 3 && g.Select(b => b.GetColor()).Distinct().Count() == g.Count) options.Add(g);
        }
        foreach (var o in options)
        {
            var rest = Sets(left.Except(o).ToList());
            if (rest != null) { rest.Insert(0, o); return rest; }
        }
        return null;
    }

    public static GameObject Popup(string name)
    {
        foreach (Transform t in PopupController.instance.transform) if (t.name == name && t.gameObject.activeSelf) return t.gameObject;
        return null;
    }

    public static bool IsOpen(string popup) => Popup(popup) != null;
}
