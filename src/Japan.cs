using System.Text.Json;
using DiceKingdoms.Game;
using UnityEngine;

namespace MelsaNex.CivJapan;

/// <summary>The mod's keys, and its data read from the civjapan folder beside the mod.</summary>
internal static class Japan
{
    internal const string CivKey = "japan";
    /// <summary>The look-alike, whose prefabs and tech tree are copied.</summary>
    internal const Civilization CivEnum = Civilization.China;
    internal const int CivId = (int)CivEnum;
    /// <summary>The word that ends the look-alike's prefab names.</summary>
    internal const string CivWord = "Chinese";
    /// <summary>The word the copies' sprite names carry instead.</summary>
    internal const string Token = "japanese";

    private static readonly string Folder = Path.Combine(Path.GetDirectoryName(typeof(Japan).Assembly.Location), "civjapan");
    private static readonly Data Civ = JsonSerializer.Deserialize<Data>(
        File.ReadAllText(Path.Combine(Folder, "civ.json")), JsonSerializerOptions.Web);

    internal static readonly Dictionary<string, string> Names = Civ.Names;
    internal static readonly Dictionary<string, Dictionary<string, string>> Texts = Civ.Texts;
    internal static readonly List<(int, int, Color)> GroundCells = Cells(Civ.Ground);
    internal static readonly List<(int, int, Color)> NatureCells = Cells(Civ.Nature);
    internal static readonly string BuildOrdersFile = Path.Combine(Folder, "build-orders.txt");

    /// <summary>The models by the kebab name of what they replace.</summary>
    internal static readonly Dictionary<string, Model> ModelMap = Directory.GetFiles(Path.Combine(Folder, "models"))
        .Select(f => new Model { Name = Path.GetFileNameWithoutExtension(f) }).ToDictionary(m => m.Name);

    private static readonly HashSet<string> Logged = [];

    internal static void Log(string line) => Console.WriteLine("[CivJapan] " + line);

    internal static void Once(string key, string line)
    {
        if (Logged.Add(key))
        {
            Log(line);
        }
    }

    /// <summary>Each cell is q, r, red, green, blue.</summary>
    private static List<(int, int, Color)> Cells(float[][] cells) =>
        cells.Select(c => ((int)c[0], (int)c[1], new Color(c[2], c[3], c[4]))).ToList();

    private sealed record Data(Dictionary<string, string> Names, Dictionary<string, Dictionary<string, string>> Texts,
        float[][] Ground, float[][] Nature);
}
