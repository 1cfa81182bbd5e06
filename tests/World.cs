// Test helpers: load a scene of the start, feed it input, read its state and output.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    public static void Load(string scene, string script = "")
    {
        Engine.print = line => { };
        Runner.Start(scene);
        Runner.Run(script);
    }

    public static void Run(string script)
    {
        Runner.Run(script);
    }

    public static T Get<T>(string objectName)
    {
        return Runner.Get<T>(objectName);
    }

    public static GameObject Find(string objectName)
    {
        return Runner.Find(objectName);
    }

    // A field or property by name, private ones too; "a.b" reads inside.
    public static T Field<T>(object target, string path)
    {
        return (T)Runner.GetMember(target, path);
    }

    public static int Count(string text)
    {
        return Engine.output.Count(line => line.Contains(text));
    }

    public static int Objects(string name)
    {
        return Engine.SceneObjects.Count(o => o && o.name == name);
    }

    // The sound object that SoundManager_01 made for a cue.
    public static CriWare.CriAtomSource Sound(string cueName)
    {
        return Engine.SceneObjects.Where(o => o && o.GetComponent<CriWare.CriAtomSource>() != null).Select(o => o.GetComponent<CriWare.CriAtomSource>()).LastOrDefault(s => s.cueName == cueName);
    }

    public static Vector3 Position(string objectName)
    {
        return Find(objectName).transform.position;
    }
}
