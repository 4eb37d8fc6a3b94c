// Stand-in for the maker's mod core, which can't be had here: it keeps what a mod registers and
// renders nothing.
using System.Text.RegularExpressions;
using DiceKingdoms.Game;
using DiceKingdoms.Interface;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine;

namespace MelsaNex.ModCore
{
    public static class ModCore
    {
        public static readonly Civilizations Civilizations = new();
    }

    public class Civilizations
    {
        public readonly List<ModCivilization> All = [];
        private readonly List<Action> _whenLoaded = [];

        /// <summary>A new civilization, numbered after the game's own.</summary>
        public ModCivilization Add(string key, string name, Func<TechTree> tree, int looksLike)
        {
            var civ = new ModCivilization { Id = Enum.GetValues<Civilization>().Length + All.Count, Name = name, Tree = tree };
            All.Add(civ);
            return civ;
        }

        private ModCivilization Get(int id) => All.Find(c => c.Id == id);

        public void Rename(int id, string name, Dictionary<string, string> names)
        {
            ModCivilization civ = Get(id);
            civ.Name = name;
            civ.Names = names;
        }

        public void SetText(int id, string key, string text, Dictionary<string, string> texts) =>
            Get(id).Texts[key] = (text, texts);

        /// <summary>Reads one order a line, "Name: step, step", and answers how many the civilization holds.</summary>
        public int AddBuildOrders(int id, string text)
        {
            Dictionary<string, string[]> orders = Get(id).BuildOrders;
            foreach (string line in text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] order = line.Split(':', 2, StringSplitOptions.TrimEntries);
                orders[order[0]] = order[1].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            }
            return orders.Count;
        }

        public void WhenGameDataLoaded(Action action) => _whenLoaded.Add(action);

        /// <summary>The game's call once its data is loaded.</summary>
        public void GameDataLoaded() => _whenLoaded.ForEach(a => a());
    }

    public class ModCivilization
    {
        public int Id;
        public string Name;
        public Dictionary<string, string> Names = [];
        public readonly Dictionary<string, (string Text, Dictionary<string, string> Texts)> Texts = [];
        public readonly Dictionary<string, string[]> BuildOrders = [];
        /// <summary>The game calls it when it needs the tree.</summary>
        public Func<TechTree> Tree;
        public readonly CivSkins Skins = new();
    }

    public class CivSkins
    {
        public readonly Dictionary<(int, int), Color> Ground = [], Nature = [];
        public readonly Dictionary<string, BuildingVisual> Buildings = [];
        public readonly Dictionary<int, UnitVisual> Units = [];
        public ShipVisual ShipVisual;

        public void GroundColour(int q, int r, Color colour) => Ground[(q, r)] = colour;

        public void NatureColour(int q, int r, Color colour) => Nature[(q, r)] = colour;

        public void Building(string typeName, BuildingVisual visual) => Buildings[typeName] = visual;

        public void Unit(int type, UnitVisual visual) => Units[type] = visual;

        public void Ship(ShipVisual visual) => ShipVisual = visual;
    }

    public static class DiskCache
    {
        public static readonly Dictionary<string, byte[]> Files = [];

        /// <summary>The files under the mod's folder beside the running program.</summary>
        public static string[] FilesOf(string mod) =>
            Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, mod), "*", SearchOption.AllDirectories);

        public static void Prefetch(string[] files)
        {
            foreach (string file in files)
            {
                Files[file] = File.ReadAllBytes(file);
            }
        }
    }

    public static class TextureCache
    {
        public static readonly List<string> Wanted = [];

        public static void Prefetch(string name) => Wanted.Add(name);
    }
}

namespace MelsaNex.ModCore.Tools
{
    public static class Prefabs
    {
        /// <summary>A copy kept out of every scene.</summary>
        public static T Copy<T>(T prefab) where T : Component
        {
            T copy = UnityEngine.Object.Instantiate(prefab);
            copy.gameObject.scene = default;
            return copy;
        }
    }

    /// <summary>The engine stand-in has no materials: the swaps are only listed.</summary>
    public static class Swapper
    {
        public static readonly List<(string Name, string Set)> Swapped = [];

        /// <summary>"Town Hall" -> "town-hall", "HorseArcher" -> "horse-archer".</summary>
        public static string Kebab(string name) =>
            Regex.Replace(name, @"(?<=[a-z0-9])(?=[A-Z])|\s+", "-").ToLowerInvariant();

        public static string BaseName(string name) => name.Replace("(Clone)", "");

        public static void Other(GameObject go, string set) => Swapped.Add((go.name, set));

        public static void Building(BuildingVisual building, string set) => Swapped.Add((building.gameObject.name, set));
    }

    public enum IconView { Unit, Building }

    public static class IconRenderer
    {
        /// <summary>How many player colours each set is rendered in.</summary>
        public const int Colours = 4;
        private static readonly Dictionary<string, string> Keys = [];

        /// <summary>One blank sprite of the given size for each player colour, handed on at once.</summary>
        public static void PlayerColours(string name, GameObject go, IconView view, int width, int height,
            Action<Il2CppReferenceArray<Sprite>> done)
        {
            var sprites = new Il2CppReferenceArray<Sprite>(Colours);
            for (int i = 0; i < Colours; i++)
            {
                sprites[i] = new Sprite { name = name + " " + i, rect = new Rect(width, height) };
            }
            Keys[name] = name + " " + width + "x" + height;
            done(sprites);
        }

        public static string CacheKey(string name) => Keys[name];
    }

    public static class Sprites
    {
        public static Sprite ReadableCopy(Sprite sprite) => UnityEngine.Object.Instantiate(sprite);
    }

    public static class TextSprites
    {
        public record Entry(string Name, string Like, Func<Sprite> Readable);

        /// <summary>Each sheet's key and its sprites by name.</summary>
        public static readonly Dictionary<string, (string Key, Dictionary<string, Sprite> Sprites)> Sheets = [];

        public static int AddLike(string sheet, List<Entry> entries, string key)
        {
            Dictionary<string, Sprite> sprites = Sheets.GetValueOrDefault(sheet).Sprites ?? [];
            foreach (Entry entry in entries)
            {
                sprites[entry.Name] = entry.Readable();
            }
            Sheets[sheet] = (key, sprites);
            return sprites.Count;
        }
    }
}
