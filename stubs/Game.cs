// Stand-in for the game's types: the data the mod copies, and the skin lookup the game does.
using DiceKingdoms.Game;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine;

namespace DiceKingdoms.Game
{
    public enum Civilization { China }

    public class BuildingType : ScriptableObject;

    public class BuildingTypes : ScriptableObject
    {
        public List<BuildingType> Types = [];
    }

    public class Unit : Component
    {
        public enum Type { Spearman, Archer, HorseArcher }
    }

    public class TechTree : ScriptableObject
    {
        public Civilization civilization;
    }

    public class Ragdoll : Component;

    public class ReplaceWithRagdoll : Component
    {
        public Ragdoll ragdollPrefab;
    }
}

namespace DiceKingdoms.Interface
{
    public class BuildingVisual : Component
    {
        public Il2CppReferenceArray<Sprite> icons;
    }

    public class UnitVisual : Component
    {
        public Il2CppReferenceArray<Sprite> icons;
    }

    public class ShipVisual : Component;

    /// <summary>Each civilization's prefabs: buildings by type name, units by type, and its ship.</summary>
    public class SkinRegistry : ScriptableObject
    {
        public readonly Dictionary<(Civilization, string), BuildingVisual> Buildings = [];
        public readonly Dictionary<(Civilization, Unit.Type), UnitVisual> Units = [];
        public readonly Dictionary<Civilization, ShipVisual> Ships = [];
    }

    /// <summary>A civilization's prefabs; each lookup throws when the registry holds none.</summary>
    public class PlayerSkins(Civilization civilization, SkinRegistry registry)
    {
        public BuildingVisual GetBuildingVisualPrefab(BuildingType type) => registry.Buildings[(civilization, type.name)];

        public UnitVisual GetUnitVisualPrefab(Unit.Type type) => registry.Units[(civilization, type)];

        public ShipVisual GetShipVisualPrefab() => registry.Ships[civilization];
    }
}
