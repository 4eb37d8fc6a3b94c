/*
 * Lays out a Chinese game world for the mod to copy, then loads the mod. Start fills a
 * SkinRegistry with building, unit and ship visuals keyed by Civilization.China. Objects it keeps
 * no reference to, like the tech tree, are still found later, because every Object constructor
 * lists the new object where Resources.FindObjectsOfTypeAll reads. GameDataLoaded comes after
 * Mod.Load and the whole world, so each action queued with WhenGameDataLoaded runs once, over
 * finished data.
 */
using DiceKingdoms.Game;
using DiceKingdoms.Interface;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using MelsaNex.CivJapan;
using MelsaNex.ModCore.Tools;
using UnityEngine;

/// <summary>The game's part: lays out the look-alike's world in the stand-ins and sets the mod going.</summary>
public static class Game
{
    public static void Start()
    {
        var registry = new SkinRegistry();
        var types = new BuildingTypes();
        new TechTree { name = "Chinese tech tree", civilization = Civilization.China };
        Ragdoll spearman = Prefab<Ragdoll>("spearman-ragdoll-chinese");
        Ragdoll archer = Prefab<Ragdoll>("archer-ragdoll-chinese");
        // This has the same name as the spearman prefab but is placed in a scene, so it is no
        // prefab asset. The two above keep the default scene, which is not valid.
        Prefab<Ragdoll>("spearman-ragdoll-chinese").gameObject.scene = new Scene(true);

        // Town Hall has a model in the mod's data, Barracks none, Farm keeps the look-alike's, Wall has no prefab
        foreach (string name in new[] { "Town Hall", "Barracks", "Farm", "Wall" })
        {
            types.Types.Add(new BuildingType { name = name });
            if (name != "Wall")
            {
                string prefab = name == "Farm" ? name : name + " Chinese";
                BuildingVisual building = Prefab<BuildingVisual>(prefab);
                // Town Hall gets Colours + 2 = 6 sprites, icon-town-hall-chinese-0 to -5; Barracks
                // and Farm get 2 each.
                building.icons = Icons(prefab, name == "Town Hall" ? IconRenderer.Colours + 2 : 2);
                registry.Buildings[(Civilization.China, name)] = building;
            }
        }
        foreach (Unit.Type type in Enum.GetValues<Unit.Type>())
        {
            UnitVisual unit = Prefab<UnitVisual>(type + " Chinese");
            unit.icons = Icons(type + " Chinese", 2);
            var body = new GameObject("body");
            unit.gameObject.Children.Add(body);
            // Every unit type but Spearman gets the archer ragdoll.
            body.AddComponent<ReplaceWithRagdoll>().ragdollPrefab = type == Unit.Type.Spearman ? spearman : archer;
            registry.Units[(Civilization.China, type)] = unit;
        }
        registry.Ships[Civilization.China] = Prefab<ShipVisual>("Junk Chinese");

        Mod.Load();
        MelsaNex.ModCore.ModCore.Civilizations.GameDataLoaded();
    }

    private static T Prefab<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    private static Il2CppReferenceArray<Sprite> Icons(string prefab, int count) => new(Enumerable.Range(0, count)
        .Select(i => new Sprite { name = "icon-" + Swapper.Kebab(prefab) + "-" + i, rect = new Rect(64, 48) }).ToArray());
}
