// Test helper: a fresh game world for each test. Statics of the game's scripts start over as in a
// new run, the engine stand-in is reset, and the example's start scene is loaded and settled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    static readonly List<(FieldInfo field, object value)> statics = new List<(FieldInfo, object)>();

    // The scripts' statics as a new run starts them, taken before any test runs.
    static World()
    {
        foreach (Type type in typeof(NewPlayer).Assembly.GetTypes())
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsLiteral && !f.IsInitOnly && !type.IsGenericTypeDefinition)
                {
                    statics.Add((f, Fresh(f.GetValue(null))));
                }
            }
        }
    }

    static object Fresh(object value)
    {
        if (value is Array a)
        {
            return a.Clone();
        }
        if (value is ICollection)
        {
            return Activator.CreateInstance(value.GetType(), value);
        }
        if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
        {
            return value;
        }
        return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
    }

    public static void Start(Action<Transform> extra = null, int frames = 25)
    {
        Engine.Reset();
        foreach ((FieldInfo field, object value) in statics)
        {
            field.SetValue(null, Fresh(value));
        }
        UnityEngine.Random.InitState(1);
        ExampleScene.Register();
        SceneManager.Register(ExampleScene.Name, root =>
        {
            ExampleScene.Build(root);
            extra?.Invoke(root);
        });
        SceneManager.LoadScene(0);
        Engine.Step(frames);
    }

    /// <summary>Holds the keys for the frames, then lets go.</summary>
    public static void Hold(int frames, params KeyCode[] keys)
    {
        Input.SetKeys(keys);
        Engine.Step(frames);
        Input.SetKeys(new KeyCode[0]);
    }

    public static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>No script threw since the world started.</summary>
    public static void NoErrors()
    {
        Assert.DoesNotContain(Debug.logs, l => l.StartsWith("Error: "));
    }
}
