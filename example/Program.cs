using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: registers the three scenes, loads "Corridor" and runs one typed command a line, at 60
/// frames a second, until input ends or the game quits.
/// </summary>
public static class Program
{
    public const float FrameSeconds = 1f / 60f;

    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start();
        string line;

        while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    /// <summary>
    /// Registers the scenes, runs the frame that loads "Corridor" and the scene's first frame, in
    /// which its scripts start.
    /// </summary>
    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("Corridor");
        EngineHost.Step(FrameSeconds);
        EngineHost.Step(FrameSeconds);
    }

    public static void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "wait":
                    Run(Number(words[1]), null);
                    break;
                case "press":
                    Run(FrameSeconds, Keys(words[1]));
                    break;
                case "hold":
                    Run(Number(words[2]), Keys(words[1]));
                    break;
                case "mouse":
                    EngineHost.Step(FrameSeconds, null, new Vector2(Number(words[1]), Number(words[2])));
                    break;
                case "click":
                    Run(FrameSeconds, new[] { Mouse.current.leftButton });
                    break;
                case "call":
                    Find(words[1]).SendMessage(words[2]);
                    break;
                case "set":
                    Set(Find(words[1]), words[2]);
                    break;
                case "show":
                    Console.Write(EngineHost.Dump());
                    break;
                default:
                    throw new FormatException();
            }
        }
        catch (Exception exception) when (exception is FormatException || exception is IndexOutOfRangeException)
        {
            Console.WriteLine("Неизвестная команда, пропущена: " + line);
        }
        catch (KeyNotFoundException exception)
        {
            Console.WriteLine(exception.Message);
        }
    }

    /// <summary>
    /// Frames for the given time with the buttons down, then one frame with them up, so that the
    /// next press is a new one.
    /// </summary>
    private static void Run(float seconds, ButtonControl[] down)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameSeconds));

        for (int i = 0; i < frames && !EngineHost.quitRequested; i++)
        {
            EngineHost.Step(FrameSeconds, down);
        }

        if (down != null && !EngineHost.quitRequested)
        {
            EngineHost.Step(FrameSeconds);
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Keys are the Keyboard's members less "Key", joined by "+".
    /// </summary>
    private static ButtonControl[] Keys(string names)
    {
        return names.Split('+').Select(name =>
            typeof(Keyboard).GetProperty(name + "Key")?.GetValue(Keyboard.current) as ButtonControl
            ?? throw new KeyNotFoundException("Нет такой клавиши: " + name)).ToArray();
    }

    private static GameObject Find(string name)
    {
        return GameObject.Find(name) ?? throw new KeyNotFoundException("Нет активного объекта: " + name);
    }

    private static void Set(GameObject target, string value)
    {
        if (target.GetComponent<Slider>() is Slider slider)
        {
            slider.value = Number(value);
        }
        else if (target.GetComponent<Toggle>() is Toggle toggle)
        {
            toggle.isOn = value == "on" || (value == "off" ? false : throw new FormatException());
        }
        else
        {
            throw new KeyNotFoundException("Не слайдер и не переключатель: " + target.name);
        }
    }
}
