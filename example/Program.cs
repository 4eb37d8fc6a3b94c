/*
 * Runs the game setup, then prints what the first mod civilization holds: id, names, texts, build
 * orders, tech tree, building and unit skins with their icons and ragdolls, and ship.
 */
using DiceKingdoms.Game;
using MelsaNex.ModCore;

Game.Start();
ModCivilization civ = ModCore.Civilizations.All[0];
Console.WriteLine($"civilization {civ.Id}: {civ.Name} ({string.Join(", ", civ.Names.Select(n => n.Key + " " + n.Value))})");
foreach (var (key, (text, texts)) in civ.Texts)
{
    Console.WriteLine($"text {key}: {text} ({texts.Count} languages)");
}
Console.WriteLine($"{civ.BuildOrders.Count} build orders");
TechTree tree = civ.Tree();
// Tree is called a second time so the output shows whether it hands back the same object.
Console.WriteLine($"tech tree: {tree.name}, the same object when asked again: {ReferenceEquals(tree, civ.Tree())}");
foreach (var (type, building) in civ.Skins.Buildings)
{
    Console.WriteLine($"building {type}: {building.gameObject.name}, icons {string.Join(", ", building.icons.Select(s => s.name))}");
}
foreach (var (type, unit) in civ.Skins.Units)
{
    var ragdolls = unit.gameObject.GetComponentsInChildren<ReplaceWithRagdoll>(true).Select(r => r.ragdollPrefab.gameObject.name);
    // Unit skins are keyed by int, so the key is cast back to Unit.Type to print its name.
    Console.WriteLine($"unit {(Unit.Type)type}: {unit.gameObject.name}, ragdoll {string.Join(", ", ragdolls)}");
}
Console.WriteLine($"ship: {civ.Skins.ShipVisual.gameObject.name}");
