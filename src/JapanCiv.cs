using System.Reflection;
using DiceKingdoms.Game;
using DiceKingdoms.Interface;
using MelsaNex.ModCore;
using MelsaNex.ModCore.Tools;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine;

namespace MelsaNex.CivJapan;

/// <summary>
/// Registers the Japanese civilization and makes its own copies of the look-alike's buildings,
/// units, ship and ragdolls, so they can be changed without touching the originals.
/// </summary>
internal static class JapanCiv
{
    internal static ModCivilization Civ;


    /// <summary>The tech tree, built once on first request.</summary>
    private static TechTree _tree;
    /// <summary>
    /// Once set, Tree never calls BuildCopy again, even when it threw; a failed build then returns
    /// null on every later request instead of retrying.
    /// </summary>
    private static bool _treeTried;

    /// <summary>
    /// Registers the civilization, its names, texts, colours and build orders.
    /// </summary>
    public static void Register()
    {
        string name = Japan.Names.TryGetValue("en", out string english) ? english : "Japan";
        Civ = MelsaNex.ModCore.ModCore.Civilizations.Add(Japan.CivKey, name, Tree, Japan.CivId);
        // Without any names, the civilization keeps only the single name passed to Add.
        if (Japan.Names.Count > 0)
        {
            MelsaNex.ModCore.ModCore.Civilizations.Rename(Civ.Id, name, Japan.Names);
        }

        foreach (KeyValuePair<string, Dictionary<string, string>> text in Japan.Texts)
        {
            // Without an English entry, the first value in the dictionary's order is used; a text
            // with no languages throws here.
            MelsaNex.ModCore.ModCore.Civilizations.SetText(
                Civ.Id, text.Key,
                text.Value.TryGetValue("en", out string t) ? t : new List<string>(text.Value.Values)[0],
                text.Value);
        }

        foreach ((int q, int r, Color colour) in Japan.GroundCells)
        {
            Civ.Skins.GroundColour(q, r, colour);
        }

        foreach ((int q, int r, Color colour) in Japan.NatureCells)
        {
            Civ.Skins.NatureColour(q, r, colour);
        }

        TextureCache.Prefetch(Civ.Name + " Text");
        DiskCache.Prefetch(DiskCache.FilesOf("civjapan"));

        // the AI's build orders, when the data has them
        if (File.Exists(Japan.BuildOrdersFile))
        {
            Japan.Log(MelsaNex.ModCore.ModCore.Civilizations
                .AddBuildOrders(Civ.Id, File.ReadAllText(Japan.BuildOrdersFile)) + " AI build orders read");
        }

        // The prefab copies are made later in Build, not during registration.
        MelsaNex.ModCore.ModCore.Civilizations.WhenGameDataLoaded(Build);
        Japan.Log("'" + name + "' registered as civilization " + Civ.Id + " (key " + Japan.CivKey
            + ", looks like " + Japan.CivEnum + ")");
    }

    private static TechTree Tree()
    {
        if (_treeTried)
        {
            return _tree;
        }
        _treeTried = true;
        try
        {
            _tree = JapanTree.BuildCopy();
        }
        catch (Exception e)
        {
            Japan.Once("tree", "tech tree FAIL " + e);
        }
        return _tree;
    }


    /// <summary>
    /// Called once the game data is loaded: copies the look-alike's prefabs and hands the
    /// copies to the civilization's skins.
    /// </summary>
    private static void Build()
    {
        DateTime start = DateTime.Now;

        Il2CppArrayBase<SkinRegistry> registries = Resources.FindObjectsOfTypeAll<SkinRegistry>();
        if (registries.Length == 0)
        {
            Japan.Log("no skin registry");
            return;
        }
        var skins = new PlayerSkins((Civilization)Japan.CivId, registries[0]);

        string suffix = "-" + Swapper.Kebab(Japan.CivWord);

        // ragdolls first, since the bodies must carry the Japanese copies when they are copied
        var ragdolls = new Dictionary<IntPtr, Ragdoll>();
        foreach (Ragdoll ragdoll in Resources.FindObjectsOfTypeAll<Ragdoll>())
        {
            // Skips instances placed in a scene; only prefab assets, whose scene is not valid,
            // whose names end with the suffix are copied.
            if (ragdoll.gameObject.scene.IsValid() || !ragdoll.gameObject.name.EndsWith(suffix, StringComparison.Ordinal))
            {
                continue;
            }
            Ragdoll copy = Prefabs.Copy(ragdoll);
            Swapper.Other(copy.gameObject, "civ");
            // Keyed by the original's pointer so Relink can swap each reference to an original for
            // its copy.
            ragdolls[ragdoll.Pointer] = copy;
        }

        int buildings = 0, units = 0;

        // buildings: each prefab of the look-alike is copied once, even when several types share it
        var built = new Dictionary<IntPtr, BuildingVisual>();

        // the sprite sets taken off the look-alike, rendered again for the copies
        var pictures = new List<Picture>();
        Il2CppArrayBase<BuildingTypes> assets = Resources.FindObjectsOfTypeAll<BuildingTypes>();
        if (assets.Length == 0)
        {
            Japan.Log("no BuildingTypes asset");
            return;
        }
        foreach (BuildingType type in assets[0].Types)
        {
            if (type is null)
            {
                continue;
            }
            BuildingVisual look;
            try
            {
                look = skins.GetBuildingVisualPrefab(type);
            }
            catch
            {
                continue;
            }
            // Only buildings whose base name ends in the CivWord are copied; every other type
            // keeps the look-alike's prefab.
            if (look == null || !Swapper.BaseName(look.gameObject.name).EndsWith(" " + Japan.CivWord, StringComparison.Ordinal))
            {
                continue;
            }

            try
            {
                // A prefab shared by several types is copied once, but every type is still
                // registered, so the count below counts types, not copies.
                if (!built.TryGetValue(look.Pointer, out BuildingVisual copy))
                {
                    copy = Prefabs.Copy(look);
                    Swapper.Building(copy, "civ");
                    // the ragdoll references must be the Japanese copies
                    Relink(copy.gameObject, ragdolls);
                    built[look.Pointer] = copy;

                    // a building without its own model keeps the look-alike's sprites
                    if (HasModel(look))
                    {
                        pictures.Add(new Picture(look.icons, copy.gameObject,
                            sprites => { copy.icons = sprites; }, false));
                    }
                }
                // registered under the asset's name
                Civ.Skins.Building(type.name, copy);
                buildings++;
            }
            catch (Exception e)
            {
                Japan.Log("building " + type.name + " FAIL (keeps the look-alike's): " + e.Message);
            }
        }

        // Unlike buildings, units are not filtered by name: every type with a prefab gets a copy.
        foreach (Unit.Type type in Enum.GetValues(typeof(Unit.Type)))
        {
            UnitVisual look;
            try
            {
                look = skins.GetUnitVisualPrefab(type);
            }
            catch
            {
                continue;
            }
            if (look == null)
            {
                continue;
            }
            try
            {
                UnitVisual copy = Prefabs.Copy(look);
                Swapper.Other(copy.gameObject, "civ");
                Relink(copy.gameObject, ragdolls);
                // types without a model of their own keep the look-alike's sprites
                if (Japan.ModelMap.ContainsKey(Swapper.Kebab(type.ToString()) + suffix))
                {
                    pictures.Add(new Picture(look.icons, copy.gameObject, sprites => { copy.icons = sprites; }, true));
                }
                Civ.Skins.Unit((int)type, copy);
                units++;
            }
            catch (Exception e)
            {
                Japan.Log("unit " + type + " FAIL (keeps the look-alike's): " + e.Message);
            }
        }

        try
        {
            // The ship is neither relinked to the ragdoll copies nor given new icons.
            ShipVisual look = skins.GetShipVisualPrefab();
            if (look != null)
            {
                ShipVisual copy = Prefabs.Copy(look);
                Swapper.Other(copy.gameObject, "civ");
                Civ.Skins.Ship(copy);
            }
        }
        catch (Exception e)
        {
            Japan.Log("ship FAIL " + e.Message);
        }

        RenderPictures(pictures);

        // These counts do not cover the pictures; RenderPictures reports those when its last set
        // comes back.
        Japan.Log(buildings + " buildings, " + units + " units, ship, "
            + ragdolls.Count + " ragdolls copied; " + (int)(DateTime.Now - start).TotalMilliseconds + " ms");
    }

    /// <summary>
    /// Whether the building has a model of its own in the mod's data.
    /// </summary>
    private static bool HasModel(BuildingVisual original)
    {
        string name = Swapper.BaseName(original.gameObject.name);
        // Guards the slice below, which drops the CivWord and the space before it: "Town Hall Foo"
        // with CivWord "Foo" leaves "Town Hall". A name of exactly CivWord plus one char leaves an
        // empty string.
        if (name.Length <= Japan.CivWord.Length)
        {
            return false;
        }
        string kebab = Swapper.Kebab(name[..^(Japan.CivWord.Length + 1)]) + "-" + Swapper.Kebab(Japan.CivWord);
        return Japan.ModelMap.ContainsKey(kebab);
    }


    /// <summary>
    /// Renders one picture set per sprite set taken and puts it on the copy. Once every set is
    /// back, the new sprites are added to one text sheet for the civilization.
    /// </summary>
    private static void RenderPictures(List<Picture> list)
    {
        // Sets without a first sprite are dropped, since its rect sets the render size.
        list = list.FindAll(p => p.Original is not null && p.Original.Length > 0 && p.Original[0] != null);
        // Counts the render callbacks still due; the text sheet is built only when the last one
        // arrives, so one callback that never fires means no sheet, and an empty list builds none
        // at all.
        int left = list.Count;
        List<TextSprites.Entry> texts = [];
        List<string> names = [];
        foreach (Picture p in list)
        {
            Rect r = p.Original[0].rect;
            string name = Japan.CivKey + " " + p.Copy.name;
            names.Add(name);
            IconRenderer.PlayerColours(name, p.Copy,
                p.Unit ? IconView.Unit : IconView.Building,
                Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height),
                sprites =>
                {
                    // Slots past the rendered count, and slots whose original is null, keep the
                    // look-alike's sprite, so the new array always has the original's length.
                    int n = Math.Min(sprites.Length, p.Original.Length);
                    Il2CppReferenceArray<Sprite> icons = new(p.Original.Length);
                    for (int i = 0; i < p.Original.Length; i++)
                    {
                        Sprite original = p.Original[i];
                        if (i >= n || original == null)
                        {
                            icons[i] = original;
                            continue;
                        }
                        Sprite sprite = sprites[i];
                        sprite.name = SpriteName(original.name);
                        icons[i] = sprite;
                        // The readable copy is made only when the sheet asks for it.
                        texts.Add(new TextSprites.Entry(sprite.name, original.name,
                            () => Sprites.ReadableCopy(sprite)));
                    }
                    p.Set(icons);
                    if (--left == 0)
                    {
                        var cacheKeys = new System.Text.StringBuilder();
                        foreach (string key in names)
                        {
                            cacheKeys.Append(IconRenderer.CacheKey(key)).Append(';');
                        }
                        // The key is a hash of every set's cache key in list order, so the sheet's
                        // key changes whenever any of those cache keys changes.
                        int textPictures = TextSprites.AddLike(Civ.Name + " Text", texts, StableHash(cacheKeys.ToString()));
                        Japan.Log(list.Count + " picture sets taken in the game, " + textPictures + " text pictures");
                    }
                });
        }
    }

    /// <summary>FNV-1a.</summary>
    private static string StableHash(string s)
    {
        // 32-bit FNV-1a offset basis and prime. It hashes UTF-16 chars, not bytes, and the uint
        // product wraps silently in the default unchecked context; "X8" always yields eight hex
        // digits.
        uint hash = 2166136261;
        foreach (char c in s)
        {
            hash = (hash ^ c) * 16777619;
        }
        return hash.ToString("X8");
    }

    private sealed record Picture(Il2CppReferenceArray<Sprite> Original, GameObject Copy,
        Action<Il2CppReferenceArray<Sprite>> Set, bool Unit);

    private static void Relink(GameObject go, Dictionary<IntPtr, Ragdoll> ragdolls)
    {
        foreach (ReplaceWithRagdoll r in go.GetComponentsInChildren<ReplaceWithRagdoll>(true))
        {
            // References to ragdolls that were not copied above are left pointing at the
            // originals.
            if (r.ragdollPrefab != null && ragdolls.TryGetValue(r.ragdollPrefab.Pointer, out Ragdoll copy))
            {
                r.ragdollPrefab = copy;
            }
        }
    }

    /// <summary>
    /// The sprite name for a copy: the look-alike's name with the civ token replaced by the
    /// mod's token, or the token appended when the name carries none.
    /// </summary>
    internal static string SpriteName(string original)
    {
        if (original is null)
        {
            return null;
        }
        string mid = "-" + Swapper.Kebab(Japan.CivWord) + "-";
        // Only the last occurrence is replaced: with the kebab CivWord as w and Token as T,
        // "a-w-b" becomes "a-T-b". A name with no "-w-", including one that merely ends in "-w",
        // becomes "a-w-T" style by appending "-T".
        int i = original.LastIndexOf(mid, StringComparison.Ordinal);
        return i < 0 ? original + "-" + Japan.Token : original[..i] + "-" + Japan.Token + "-" + original[(i + mid.Length)..];
    }
}

/// <summary>
/// A mesh of the mod's data with its triangle lists, its rig when it has one, its anchor
/// points and its flag placement.
/// </summary>
internal sealed class Model
{
    public string Name;
    public Mesh Mesh;

    /// <summary>Triangles painted with the body's own sprite.</summary>
    public int[] BaseTris;

    /// <summary>Triangles of the cropped part.</summary>
    public int[] CropTris;

    /// <summary>Triangles of the sail.</summary>
    public int[] SailTris;

    /// <summary>Every triangle of the mesh.</summary>
    public int[] AllTris;

    /// <summary>The bones the weights refer to.</summary>
    public string[] Bones;

    /// <summary>Which bone each vertex's weight belongs to.</summary>
    public int[] VertBones;

    /// <summary>The bone weight, 0 to 1, for each vertex.</summary>
    public float[] VertWeights;

    /// <summary>Bind poses, by name.</summary>
    public Dictionary<string, float[]> BindPoses = [];

    /// <summary>Named anchor points with their position and scale.</summary>
    public List<(string Name, Vector3 At, float Scale)> Anchors = [];

    /// <summary>Variants of the mesh, by name.</summary>
    public readonly Dictionary<string, Mesh> Variants = [];

    /// <summary>Whether the mesh is rigged.</summary>
    public bool Skinned => Bones is not null;

    /// <summary>Whether the model carries a flag, and where.</summary>
    public bool HasFlag;
    public Vector3 FlagPos;
    public float FlagYaw;
}
