/*
 * Turns text commands into simulated player input for Host: each input-changing command sets
 * touches, a key or a widget value and then runs one frame, while wait and the hold in drag hand a
 * time span to Host.Run. Find matches components by name or by the slash path Path builds. Execute
 * returns false on quit or once Host requests a quit, ending Program's loop.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Turns command lines into the player's input and frames: wait, click, slide, key, tap, drag,
/// screen and quit.
/// </summary>
public class Driver
{
    readonly Action<string> _print;

    public Driver(Action<string> print) { _print = print; }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same on any locale; bad text throws FormatException,
    /// reported by Execute.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; false when the run ends.</summary>
    public bool Execute(string line)
    {
        // Spaces and tabs both separate words and runs of them collapse, so "tap  10\t20" yields
        // three words.
        var a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return true;
        try
        {
            switch (a[0])
            {
                // A missing argument, as in a bare "wait", throws IndexOutOfRangeException and is
                // reported below rather than ending the run.
                case "wait": Host.Run(F(a[1])); break;
                case "click":
                    var button = Find<UIButton>(a[1]);
                    // The click goes straight to the button's OnClick, then one frame runs; if
                    // Find fails, nothing happens and no frame passes.
                    if (button) { button.OnClick(); Host.Frame(); }
                    break;
                case "slide":
                    var slider = Find<UISlider>(a[1]);
                    if (slider) { slider.value = F(a[2]); Host.Frame(); }
                    break;
                case "key":
                    // Names match KeyCode ignoring case, so "key escape" finds Escape; touches are
                    // passed as null.
                    if (Enum.TryParse(a[1], true, out KeyCode key)) { Host.SetInput(null, key); Host.Frame(); }
                    else _print("unknown key " + a[1]);
                    break;
                case "tap":
                    Touch(new Vector2(F(a[1]), F(a[2])), TouchPhase.Began);
                    Touch(new Vector2(F(a[1]), F(a[2])), TouchPhase.Ended);
                    break;
                case "drag":
                    var to = new Vector2(F(a[3]), F(a[4]));
                    // The finger jumps to the end point in one Moved frame and holds there for S
                    // seconds before lifting.
                    Touch(new Vector2(F(a[1]), F(a[2])), TouchPhase.Began);
                    Touch(to, TouchPhase.Moved);
                    Host.Run(F(a[5]));
                    Touch(to, TouchPhase.Ended);
                    break;
                case "screen": Screen(); break;
                case "quit": return false;
                default: _print("commands: wait S, click NAME, slide NAME V, key KEY, tap X Y, drag X1 Y1 X2 Y2 S, screen, quit"); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            _print("bad command: " + line);
        }
        // Any command may lead the game to request a quit, so Host's flag decides whether reading
        // continues.
        return !Host.QuitRequested;
    }

    static void Touch(Vector2 position, TouchPhase phase)
    {
        Host.SetInput(new[] { new Touch { fingerId = 0, phase = phase, position = position } });
        Host.Frame();
    }

    T Find<T>(string name) where T : Component
    {
        // Only active objects are listed, so hidden ones are not found; the first name or
        // full-path match wins.
        var found = Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name || Path(c.transform) == name);
        if (!found) _print("no active " + name + " with a " + typeof(T).Name);
        return found;
    }

    /// <summary>
    /// Joins names from the scene root down with slashes, e.g. UI Root/Settings/Apply for the
    /// settings screen's Apply button.
    /// </summary>
    public static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>What the screen shows: the camera, the widgets, the items and stalker in view, the sounds, animations, moving bodies and particles playing.</summary>
    public void Screen()
    {
        var cam = Camera.main;
        _print("scene " + Application.loadedLevelName + (cam ? ", camera at " + cam.transform.position + " facing " + cam.transform.forward : ", no camera"));
        // The else-if chain prints at most one line per component, by the first kind it matches.
        foreach (var c in Object.FindObjectsOfType<Component>())
        {
            if (c is UILabel label) _print("label " + Path(c.transform) + ": " + label.text);
            else if (c is UISlider slider) _print("slider " + Path(c.transform) + ": " + slider.value.ToString("F2", CultureInfo.InvariantCulture));
            else if (c is UISprite sprite && !string.IsNullOrEmpty(sprite.spriteName))
                _print("sprite " + Path(c.transform) + ": " + sprite.spriteName + " alpha " + sprite.alpha.ToString("F2", CultureInfo.InvariantCulture));
            else if (c is UIButton button) _print("button " + Path(c.transform) + (button.enabled ? "" : " (disabled)"));
            else if ((c is PickableItem || c is SlenderAI) && cam)
            {
                var p = cam.WorldToScreenPoint(c.transform.position);
                // z > 0 drops what lies behind the camera and x, y must fall within the screen;
                // e.g. (640, 360, 4.2) on a 1280 by 720 screen prints "at 640 360, 4.2 away".
                if (p.z > 0 && p.x >= 0 && p.y >= 0 && p.x <= UnityEngine.Screen.width && p.y <= UnityEngine.Screen.height)
                    _print("in view " + c.name + " at " + ((int)p.x) + " " + ((int)p.y) + ", " + p.z.ToString("F1", CultureInfo.InvariantCulture) + " away, standing at " + c.transform.position);
            }
            else if (c is AudioSource source && source.isPlaying) _print("playing " + source.clip.name + " on " + Path(c.transform));
            else if (c is Animation animation && animation.isPlaying) _print("animating " + Path(c.transform));
            else if (c is Rigidbody body && !body.isKinematic && body.velocity != Vector3.zero) _print("moving " + Path(c.transform) + " at " + c.transform.position);
            else if (c is ParticleSystem particles && particles.isPlaying && particles.enableEmission) _print("particles on " + Path(c.transform));
        }
    }
}
