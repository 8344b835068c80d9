/*
 * Drives the loaded scene from standard input: each line is trimmed, split on spaces and matched
 * on its first word and word count. It becomes a button tap, a pointer or key change followed by a
 * frame, typed text, a run of frames or a dump of the screen. A line that matches no case is
 * echoed back as unknown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// The start: loads the game's scene as Unity would, then plays the host's part, reading one
// command a line from standard input (see README).
var scene = Scene.Load();
string line;
while ((line = Console.ReadLine()) != null)
{
    // The limit of three keeps the rest of the line in the last word, so "type ed_speed 4 5" sets
    // the field to "4 5".
    var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    switch (words[0])
    {
        case "click" when words.Length == 2:
            if (!scene.Click(words[1])) Console.WriteLine("no button " + words[1] + " on screen");
            break;
        case "press" when words.Length == 1:
            Engine.SetPointer(true, Screen.width / 2f, Screen.height / 2f);
            Engine.Frame();
            break;
        case "press" when words.Length == 3 && float.TryParse(words[1], out var x) && float.TryParse(words[2], out var y):
            Engine.SetPointer(true, x, y);
            Engine.Frame();
            break;
        case "release" when words.Length == 1:
            Engine.SetPointer(false);
            Engine.Frame();
            break;
        case "drag" when words.Length == 2 && float.TryParse(words[1], out var dx):
            for (int i = 0; i < 10; i++)
            {
                // Ten steps of dx/10 from wherever the pointer is, each with its own frame; "drag
                // 50" moves it right 5 per frame, and it stays pressed afterwards.
                Engine.SetPointer(true, Input.mousePosition.x + dx / 10, Input.mousePosition.y);
                Engine.Frame();
            }
            break;
        case "back" when words.Length == 1:
            Engine.KeyUp(KeyCode.Escape);
            Engine.Frame();
            break;
        case "type" when words.Length >= 2:
            var field = GameObject.Find(words[1])?.GetComponent<InputField>();
            if (field == null) Console.WriteLine("no input field " + words[1] + " on screen");
            else field.text = words.Length == 3 ? words[2] : "";
            break;
        case "wait" when words.Length == 2 && int.TryParse(words[1], out var n) && n >= 0:
            Engine.Frames(n);
            break;
        case "show" when words.Length == 1:
            Console.Write(scene.Show());
            break;
        default:
            Console.WriteLine("unknown command: " + line.Trim());
            break;
    }
}
