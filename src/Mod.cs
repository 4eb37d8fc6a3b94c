namespace MelsaNex.CivJapan;

/// <summary>The mod's entry.</summary>
public static class Mod
{
    /// <summary>The loader's call as the game starts.</summary>
    public static void Load() => JapanCiv.Register();
}
