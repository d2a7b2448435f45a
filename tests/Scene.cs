using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in's scene is global: tests run one at a time, each from an empty scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Scene
{
    /// <summary>Reads a private field, as the inspector would show it.</summary>
    public static T Get<T>(this object target, string field)
    {
        for (var type = target.GetType(); ; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null) return (T)info.GetValue(target);
        }
    }

    public static T Make<T>(string name, Vector3 position) where T : Component
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = position;
        return gameObject.AddComponent<T>();
    }

    /// <summary>A unit box with a body.</summary>
    public static Rigidbody Crate(Vector3 position) => Level.Box("Crate", position, new Vector3(1, 1, 1)).AddComponent<Rigidbody>();

    /// <summary>Presses a key or button for one frame.</summary>
    public static void Press(object key)
    {
        Input.Set(key, true);
        Host.Step();
        Input.Set(key, false);
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, $"expected {expected}, got {actual}");
}
