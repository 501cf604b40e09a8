// The start: a stand-in for Unity's player. It loads the first scene and runs frames; typed
// commands on standard input stand for the user's finger and eyes (see README):
//   press [OBJECT] METHOD [ARG]   call a public method of a component (a wired button);
//                                 OBJECT#N is the Nth object of that name on the screen
//   type OBJECT TEXT              type into the InputField on an object
//   down X Y [OBJECT]             put the pointer down at a screen point (on an object)
//   up                            lift the pointer
//   key esc|enter                 press a key
//   wait SECONDS                  let the game run
//   show                          print the screen: the active objects, their texts, pictures and sliders,
//                                 and where on the screen the things that can be hit are
//   quit
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    static readonly BlockingCollection<string> _commands = new BlockingCollection<string>();
    static bool _quit;

    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Application.quitting += () => _quit = true;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                _commands.Add(line);
            }
            _commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Application.LoadLevel(args.Length > 0 ? args[0] : "Login");
        float waitUntil = 0;
        while (!_quit)
        {
            EngineLoop.Step();
            Thread.Sleep((int)(EngineLoop.FrameTime * 1000));
            string command;
            if (Time.time < waitUntil || !_commands.TryTake(out command))
            {
                if (_commands.IsCompleted && Time.time >= waitUntil)
                {
                    break;
                }
                continue;
            }
            Console.WriteLine("> " + command);
            try
            {
                waitUntil = Run(command);
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
    }

    /// Runs one command; returns the time until which the next one waits.
    public static float Run(string command)
    {
        string[] words = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length == 0 ? "" : words[0])
        {
            case "":
                break;
            case "press":
                Press(words.Skip(1).ToArray());
                break;
            case "type":
                Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "down":
                Down(words.Skip(1).ToArray());
                break;
            case "up":
                Up();
                break;
            case "key":
                Input.PressKey(words[1] == "esc" ? KeyCode.Escape : KeyCode.Return);
                break;
            case "wait":
                return Time.time + float.Parse(words[1]);
            case "show":
                Console.Write(ScreenText());
                break;
            case "quit":
                _quit = true;
                break;
            default:
                Console.WriteLine("! unknown command " + words[0]);
                break;
        }
        return 0;
    }

    static GameObject _pointerDownOn;

    /// The pointer goes down at a screen point and stays down until "up"; on an object, its
    /// pointer-down handlers hear it, as the event system would tell the one under the finger.
    static void Down(string[] words)
    {
        words = string.Join(" ", words).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Input.mousePosition = new Vector3(float.Parse(words[0]), float.Parse(words[1]), 0);
        Input.SetMouseButton(0, true);
        _pointerDownOn = words.Length > 2 ? Find(words[2]) : null;
        if (_pointerDownOn != null)
        {
            EventSystem.current.currentSelectedGameObject = _pointerDownOn;
            foreach (IPointerDownHandler handler in _pointerDownOn.GetComponents<IPointerDownHandler>())
            {
                handler.OnPointerDown(new PointerEventData { position = Input.mousePosition });
            }
        }
    }

    static void Up()
    {
        Input.SetMouseButton(0, false);
        if (_pointerDownOn != null)
        {
            foreach (IPointerUpHandler handler in _pointerDownOn.GetComponents<IPointerUpHandler>())
            {
                handler.OnPointerUp(new PointerEventData { position = Input.mousePosition });
            }
            _pointerDownOn = null;
        }
    }

    static void Press(string[] words)
    {
        words = string.Join(" ", words).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        bool named = words.Length > 1 && Named(words[0]).Any();
        string method = named ? words[1] : words[0];
        string arg = words.Skip(named ? 2 : 1).FirstOrDefault();
        foreach (GameObject go in (named ? new[] { Find(words[0]) } : Active()).Reverse())
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m != null)
                {
                    EventSystem.current.currentSelectedGameObject = go;
                    Type type = arg == null ? null : m.GetParameters()[0].ParameterType;
                    object[] args = arg == null ? null : new[] { type.IsEnum ? Enum.Parse(type, arg) : Convert.ChangeType(arg, type) };
                    m.Invoke(c, args);
                    return;
                }
            }
        }
        Console.WriteLine("! nothing on the screen answers " + method);
    }

    static IEnumerable<GameObject> Active()
    {
        return EngineLoop.RootObjects.SelectMany(Walk).Where(go => go.activeInHierarchy);
    }

    static IEnumerable<GameObject> Walk(GameObject go)
    {
        yield return go;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            foreach (GameObject child in Walk(go.transform.GetChild(i).gameObject))
            {
                yield return child;
            }
        }
    }

    static string Path(GameObject go)
    {
        return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
    }

    /// The active objects of that name or path; NAME#N is the Nth of them on the screen.
    static IEnumerable<GameObject> Named(string name)
    {
        int hash = name.LastIndexOf('#'), nth;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
        {
            return Named(name.Substring(0, hash)).Skip(nth - 1).Take(1);
        }
        return Active().Where(go => go.name == name || Path(go).EndsWith("/" + name));
    }

    /// The active object of that name or path; the newest when several share it.
    public static GameObject Find(string name)
    {
        GameObject found = Named(name).LastOrDefault();
        if (found == null)
        {
            throw new ArgumentException("no active object " + name);
        }
        return found;
    }

    public static string ScreenText()
    {
        var text = new StringBuilder();
        foreach (GameObject root in EngineLoop.RootObjects.Where(go => go.activeSelf))
        {
            Describe(root, 0, text);
        }
        return text.ToString();
    }

    static void Describe(GameObject go, int depth, StringBuilder text)
    {
        text.Append(new string(' ', depth * 2)).Append(go.name);
        Text label = go.GetComponent<Text>();
        InputField input = go.GetComponent<InputField>();
        Image image = go.GetComponent<Image>();
        Slider slider = go.GetComponent<Slider>();
        if (label != null && label.text.Length > 0)
        {
            text.Append(" \"").Append(label.text).Append('"');
        }
        if (image != null && image.sprite != null)
        {
            text.Append(" <").Append(image.sprite.name).Append('>');
        }
        if (input != null)
        {
            text.Append(" [").Append(input.text).Append(']');
        }
        if (slider != null)
        {
            text.Append(" (").Append(slider.value).Append(')');
        }
        if (go.GetComponent<Collider2D>() != null)
        {
            Vector3 point = Camera.main.WorldToScreenPoint(go.transform.position);
            text.Append(" @").Append((int)point.x).Append(' ').Append((int)point.y);
        }
        text.AppendLine();
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            if (child.activeSelf)
            {
                Describe(child, depth + 1, text);
            }
        }
    }
}
