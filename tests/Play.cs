using System;
using System.IO;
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

    public static void Panel(string button)
    {
        Host.Click(button);
        Engine.Run(2);
    }
}
