/*
 * Checks with xUnit what JapanCiv registers once Game.Start has built the Chinese world and loaded
 * the mod. The tests cover names, texts and build orders, a cached copy of the tech tree, copies
 * of the Chinese prefabs and ragdolls, icons rendered for copies with models, and how SpriteName
 * rewrites sprite names.
 */
using DiceKingdoms.Game;
using DiceKingdoms.Interface;
using MelsaNex.CivJapan;
using MelsaNex.ModCore;
using MelsaNex.ModCore.Tools;
using UnityEngine;
using Xunit;

public class JapanCivTests
{
    // the stand-ins keep static state, so the world is laid once for every test
    static JapanCivTests() => Game.Start();

    private static ModCivilization Civ => JapanCiv.Civ;

    private static SkinRegistry Registry => Resources.FindObjectsOfTypeAll<SkinRegistry>()[0];

    /// <summary>
    /// Gives the name of the ragdoll prefab behind the first ReplaceWithRagdoll under the unit, and
    /// throws if the unit has none.
    /// </summary>
    private static string RagdollOf(UnitVisual unit) =>
        unit.gameObject.GetComponentsInChildren<ReplaceWithRagdoll>(true)[0].ragdollPrefab.gameObject.name;

    [Fact]
    public void RegistersNamesTextsColoursAndBuildOrders()
    {
        Assert.Equal("Japan", Civ.Name);
        Assert.Equal("日本", Civ.Names["ja"]);
        Assert.Equal(("An island realm of castles and rice fields.", "城と田の島国。"),
            (Civ.Texts["civ-description"].Text, Civ.Texts["civ-description"].Texts["ja"]));
        Assert.Equal(2, Civ.Skins.Ground.Count);
        Assert.Equal(new Color(0.96f, 0.74f, 0.82f), Civ.Skins.Nature[(0, 1)]);
        Assert.Equal(2, Civ.BuildOrders.Count);
    }

    [Fact]
    public void TreeIsOneCopyOfTheLookAlikes()
    {
        TechTree tree = Civ.Tree();
        // Index 0 is the Chinese tree Game.Start made. The civilization's tree must be a different
        // object that keeps China but carries its own name.
        Assert.NotSame(Resources.FindObjectsOfTypeAll<TechTree>()[0], tree);
        Assert.Equal((Civilization.China, "Japan tech tree"), (tree.civilization, tree.name));
        Assert.Same(tree, Civ.Tree());
    }

    [Fact]
    public void CopiesTheLookAlikesPrefabs()
    {
        // Farm doesn't end in the look-alike's word and Wall has no prefab
        Assert.Equal(["Barracks", "Town Hall"], Civ.Skins.Buildings.Keys.Order());
        Assert.NotSame(Registry.Buildings[(Civilization.China, "Town Hall")], Civ.Skins.Buildings["Town Hall"]);
        Assert.Equal(Enum.GetValues<Unit.Type>().Length, Civ.Skins.Units.Count);
        Assert.NotSame(Registry.Ships[Civilization.China], Civ.Skins.ShipVisual);
        // Instantiate adds (Clone) to a copied game object's name, so the copy points at a copied
        // ragdoll while the original's stays the Chinese one. Exactly two clones below means each
        // ragdoll prefab was copied once, though several unit types share the archer's.
        Assert.Equal("spearman-ragdoll-chinese(Clone)", RagdollOf(Civ.Skins.Units[(int)Unit.Type.Spearman]));
        Assert.Equal("spearman-ragdoll-chinese", RagdollOf(Registry.Units[(Civilization.China, Unit.Type.Spearman)]));
        // the two prefab assets, not the ragdoll placed in a scene
        Assert.Equal(2, Resources.FindObjectsOfTypeAll<Ragdoll>().Count(r => r.gameObject.name.EndsWith("(Clone)")));
    }

    [Fact]
    public void RendersPicturesForCopiesWithModels()
    {
        BuildingVisual hall = Civ.Skins.Buildings["Town Hall"];
        BuildingVisual original = Registry.Buildings[(Civilization.China, "Town Hall")];
        // The first IconRenderer.Colours (4) sprites are new Japanese renders; indices 4 and 5
        // stay the Chinese sprite objects themselves.
        Assert.Equal(["icon-town-hall-japanese-0", "icon-town-hall-japanese-1", "icon-town-hall-japanese-2",
            "icon-town-hall-japanese-3", "icon-town-hall-chinese-4", "icon-town-hall-chinese-5"], hall.icons.Select(s => s.name));
        Assert.Same(original.icons[IconRenderer.Colours], hall.icons[IconRenderer.Colours]);
        Assert.Equal("icon-town-hall-chinese-0", original.icons[0].name);
        // Barracks, with no model to render, keeps the Chinese icon array itself.
        Assert.Same(Registry.Buildings[(Civilization.China, "Barracks")].icons, Civ.Skins.Buildings["Barracks"].icons);
        // four for the town hall, and the spearman's two icons
        Assert.Equal(6, TextSprites.Sheets["Japan Text"].Sprites.Count);
    }

    [Fact]
    public void SpriteNameSwapsTheLastWordOrAppendsTheToken()
    {
        // The last "chinese" before the index becomes "japanese" and an earlier one stays. With no
        // index, "japanese" is appended, and null gives null.
        Assert.Equal("icon-chinese-wall-japanese-0", JapanCiv.SpriteName("icon-chinese-wall-chinese-0"));
        Assert.Equal("icon-farm-chinese-japanese", JapanCiv.SpriteName("icon-farm-chinese"));
        Assert.Null(JapanCiv.SpriteName(null));
    }
}
