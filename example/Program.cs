// Runs the game as the Unity player would: loads "Menu" and steps frames on typed commands, one a line.
// The first argument "android" or "iphone" sets Application.platform.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Printed at start and for any line that matches no case below, including a known command with
    /// the wrong count of numbers.
    /// </summary>
    private const string Usage = "commands: wait SECONDS | click X Y | swipe X1 Y1 X2 Y2 [...] | key escape | screen | quit";

    public static void Main(string[] args)
    {
        // If both words are given, the iPhone line runs second and wins.
        if (args.Contains("android")) Application.platform = RuntimePlatform.Android;
        if (args.Contains("iphone")) Application.platform = RuntimePlatform.IPhonePlayer;
        Player.Echo = true;
        Scenes.Register();
        Player.Start(Constants.Scenes.Menu);
        Console.WriteLine(Usage);
        string line;
        // Ends at end of input, or once Player.Quit is set, which Application.Quit does.
        while (!Player.Quit && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float number;
            // Each argument after the command becomes a float read in the invariant culture, so
            // "0.5" works in any locale; an unreadable one becomes NaN.
            var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : float.NaN).ToArray();
            if (words.Length == 0) continue;
            // A NaN argument sends the line to the usage text; "key" is spared because its
            // argument is a word, as in "key escape".
            if (numbers.Any(float.IsNaN) && words[0] != "key") words[0] = "?";
            switch (words[0])
            {
                case "wait" when numbers.Length == 1:
                    Player.Wait(numbers[0]);
                    break;
                case "click" when numbers.Length == 2:
                    Player.Click(numbers[0], numbers[1]);
                    break;
                // Numbers are taken in pairs as points: "swipe 0 0 10 20 30 40" gives (0,0),
                // (10,20) and (30,40).
                case "swipe" when numbers.Length >= 4 && numbers.Length % 2 == 0:
                    Player.Swipe(Enumerable.Range(0, numbers.Length / 2).Select(i => new Vector2(numbers[2 * i], numbers[2 * i + 1])).ToArray());
                    break;
                case "key" when words.Length == 2 && words[1] == "escape":
                    Player.Key(KeyCode.Escape);
                    break;
                case "screen":
                    Console.Write(Player.Describe());
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }
    }
}
