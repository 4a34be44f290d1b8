using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Starts the host on a fresh save folder and reads the screen, as a player would.</summary>
static class Play
{
    public static string Start(string dir = null)
    {
        dir = dir ?? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Host.Start(dir, 1);
        Engine.Frame();
        return dir;
    }

    public static StringWriter Log()
    {
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        return log;
    }

    public static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    /// <summary>From the menu into the game scene, faded in.</summary>
    public static string Game()
    {
        string dir = Start();
        Panel("Play");
        return dir;
    }

    public static void TapOn(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        Host.Tap(p.x, p.y);
    }

    /// <summary>Puts an element of a pool at a spot, as WaveControl and EnemyAI do.</summary>
    public static T Spawn<T>(int pool, float x, float y)
    {
        Transform element = GameManager.Instance.poolControl.GetPoolElement(pool);
        element.position = new Vector3(x, y);
        return element.GetComponent<T>();
    }

    /// <summary>Seeds Random so that its next Range(0, max) gives wanted.</summary>
    public static void NextRoll(int max, int wanted)
    {
        int seed = Enumerable.Range(0, 1000).First(s => new System.Random(s).Next(0, max) == wanted);
        UnityEngine.Random.InitState(seed);
    }

    public static bool Dead(EnemyAI zombie) => zombie.GetComponent<Animator>().bools.GetValueOrDefault("dead");

    /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
    public static void Until(Func<bool> condition, float seconds)
    {
        for (int frame = 0; frame < seconds * 30 && !condition(); frame++) Engine.Frame();
    }

    public static void Panel(string button)
    {
        Host.Click(button);
        Engine.Run(2);
    }
}
