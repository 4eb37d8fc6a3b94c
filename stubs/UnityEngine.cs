// Stand-in for the Unity engine, which can't be had here: plain objects that draw nothing.
using Il2CppInterop.Runtime.InteropTypes.Arrays;

namespace UnityEngine;

public class Object
{
    internal static readonly List<Object> All = [];
    public string name;
    public IntPtr Pointer { get; private set; }

    public Object() => Register();

    private void Register()
    {
        All.Add(this);
        Pointer = All.Count;
    }

    /// <summary>A component's whole game object is copied and placed in the scene; any other object member-wise.</summary>
    public static T Instantiate<T>(T original) where T : Object
    {
        if (original is not Component c)
        {
            Object copy = original.Copy();
            copy.name += "(Clone)";
            return (T)copy;
        }
        var map = new Dictionary<Object, Object>();
        GameObject go = Copy(c.gameObject, map);
        go.name += "(Clone)";
        go.scene = new Scene(true);
        return (T)map[c];
    }

    private Object Copy()
    {
        var copy = (Object)MemberwiseClone();
        copy.Register();
        return copy;
    }

    private static GameObject Copy(GameObject go, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(go.name);
        foreach (Component c in go.Components)
        {
            var k = (Component)c.Copy();
            k.gameObject = copy;
            copy.Components.Add(k);
            map[c] = k;
        }
        foreach (GameObject child in go.Children)
        {
            copy.Children.Add(Copy(child, map));
        }
        return copy;
    }
}

public static class Resources
{
    public static Il2CppArrayBase<T> FindObjectsOfTypeAll<T>() where T : Object => new(Object.All.OfType<T>().ToArray());
}

public class ScriptableObject : Object;

public class Component : Object
{
    public GameObject gameObject;
}

public class GameObject : Object
{
    public GameObject(string name) => this.name = name;

    /// <summary>
    /// This is a settable field here; in Unity, scene is a read-only property.
    /// </summary>
    public Scene scene;
    public readonly List<GameObject> Children = [];
    internal readonly List<Component> Components = [];

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        Components.Add(c);
        return c;
    }

    /// <summary>
    /// includeInactive is ignored in this stub, which has no active state; in Unity, false leaves
    /// out inactive objects.
    /// </summary>
    public T[] GetComponentsInChildren<T>(bool includeInactive) =>
        Components.OfType<T>().Concat(Children.SelectMany(c => c.GetComponentsInChildren<T>(includeInactive))).ToArray();
}

/// <summary>Valid only for objects placed in a scene, not for prefab assets.</summary>
public readonly struct Scene(bool placed)
{
    public bool IsValid() => placed;
}

public class Sprite : Object
{
    public Rect rect;
}

public record struct Rect(float width, float height);

public record struct Color(float r, float g, float b, float a = 1);

public struct Vector3;

public class Mesh : Object;

public static class Mathf
{
    public static int RoundToInt(float f) => (int)MathF.Round(f);
}
