/*
 * Builds the new civilization's tech tree by searching all loaded TechTree assets for the
 * look-alike's, cloning the first match and renaming the clone; throws when none is loaded.
 */
using DiceKingdoms.Game;
using UnityEngine;

namespace MelsaNex.CivJapan;

internal static class JapanTree
{
    /// <summary>A copy of the look-alike's tech tree, named for the new civilization.</summary>
    internal static TechTree BuildCopy()
    {
        foreach (TechTree tree in Resources.FindObjectsOfTypeAll<TechTree>())
        {
            if (tree.civilization == Japan.CivEnum)
            {
                TechTree copy = UnityEngine.Object.Instantiate(tree);
                copy.name = JapanCiv.Civ.Name + " tech tree";
                return copy;
            }
        }
        throw new InvalidOperationException("no tech tree of " + Japan.CivEnum);
    }
}
