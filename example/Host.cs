/*
 * Starts the game by registering three scene builders and loading the first, then runs text
 * commands against the live scenes. Execute splits a line into words and dispatches on the first.
 * click finds the first active component with the given type name and invokes a public method by
 * reflection. drag sends pointer events in steps unless an active ScreenCover exists. show dumps
 * the scene name, the time scale and the visible state of every object. Commands that act on the
 * game (key, click, drag) advance EngineHost by one frame per step so the effects are seen.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part for the game: fills the build list, loads the title and runs the player's
/// commands (wait, click, key, drag, show) against the running scenes.
/// </summary>
public static class Host
{
    public static void Start()
    {
        EngineHost.Reset();
        // A set RANDOM_SEED makes Random repeatable. A value that is not an integer makes
        // int.Parse throw here, outside any catch.
        string seed = Environment.GetEnvironmentVariable("RANDOM_SEED");
        if (!string.IsNullOrEmpty(seed))
        {
            UnityEngine.Random.InitState(int.Parse(seed));
        }
        string crossMarketingHost = Environment.GetEnvironmentVariable("CROSS_MARKETING_HOST");
        if (!string.IsNullOrEmpty(crossMarketingHost))
        {
            // TrimEnd removes every trailing slash, so "host//" becomes "host".
            Percent.PercentHttp.HOST = crossMarketingHost.TrimEnd('/');
        }
        // Registration order matches the scene numbers the builders give (Title 0, DemoScene 1,
        // InGame 2), and the 0 passed below matches SCENE_NUMBER.TITLE.
        EngineHost.AddScene("Title", TitleScene.Build);
        EngineHost.AddScene("DemoScene", DemoScene.Build);
        EngineHost.AddScene("InGame", InGameScene.Build);
        EngineHost.LoadFirstScene(0);
    }

    /// <summary>Runs one command line and returns what it prints.</summary>
    public static string Execute(string line)
    {
        // RemoveEmptyEntries collapses repeated spaces: "  wait   2" gives ["wait", "2"]. A blank
        // line gives no words and prints nothing.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        try
        {
            switch (words[0])
            {
                case "wait":
                    // A missing argument throws IndexOutOfRangeException, which the catch below
                    // turns into a "bad command" reply.
                    EngineHost.Run(ParseFloat(words[1]));
                    return "";
                case "click":
                    return Click(words[1], words.Length > 2 ? words[2] : null);
                case "key":
                    // Enum.Parse is case-sensitive here. An unknown name throws ArgumentException,
                    // which is caught below.
                    EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    EngineHost.Frame();
                    return "";
                case "drag":
                    Drag(new Vector2(ParseFloat(words[1]), ParseFloat(words[2])), new Vector2(ParseFloat(words[3]), ParseFloat(words[4])));
                    return "";
                case "show":
                    return Show();
                default:
                    return "unknown command: " + words[0] + " (wait S, click Type.Method [arg], key Escape, drag X0 Y0 X1 Y1, show)";
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            return "bad command: " + line + " (" + e.Message + ")";
        }
    }

    private static float ParseFloat(string word)
    {
        // Invariant culture means "0.5" parses the same whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static Component FindActive(string typeName)
    {
        // Matches the simple type name, without namespace, and returns the first hit in
        // FindObjectsOfType order, or null. Unity's FindObjectsOfType skips inactive objects.
        return UnityEngine.Object.FindObjectsOfType<Component>().FirstOrDefault(c => c.GetType().Name == typeName);
    }

    /// <summary>What a UI button wired to Type.Method does: calls it on the active component with the argument.</summary>
    private static string Click(string target, string arg)
    {
        // Splits at the last dot: "A.B" gives type "A" and method "B". No dot means the command is
        // refused.
        int dot = target.LastIndexOf('.');
        if (dot < 0)
        {
            return "click needs Type.Method";
        }
        Component component = FindActive(target.Substring(0, dot));
        if (component == null)
        {
            return "no active " + target.Substring(0, dot) + " in the scene";
        }
        string methodName = target.Substring(dot + 1);
        // Picks by name and by parameter count (0 without an argument, 1 with one). Inherited
        // public methods count, and the first match from GetMethods wins.
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1));
        if (method == null)
        {
            return "no public " + methodName + " on " + component.GetType().Name + (arg == null ? " without an argument" : " with one argument");
        }
        // Conversion runs before the invoke, so its FormatException or ArgumentException reaches
        // Execute's catch and the method is not called.
        object[] args = arg == null ? null : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
        try
        {
            method.Invoke(component, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        EngineHost.Frame();
        return "";
    }

    /// <summary>
    /// Converts the argument for bool, int, float and string parameters. Any other parameter type
    /// is treated as a component: the argument is a type name, and the first active component of
    /// that name must fit the parameter type.
    /// </summary>
    private static object Convert(string arg, Type type)
    {
        if (type == typeof(bool)) return bool.Parse(arg);
        if (type == typeof(int)) return int.Parse(arg, CultureInfo.InvariantCulture);
        if (type == typeof(float)) return ParseFloat(arg);
        if (type == typeof(string)) return arg;
        Component component = FindActive(arg);
        if (component == null || !type.IsInstanceOfType(component))
        {
            throw new ArgumentException("no active " + arg + " that is a " + type.Name);
        }
        return component;
    }

    /// <summary>
    /// Touch down, drag over a few frames, lift: sent to the active pointer handlers, unless a panel
    /// drawn over them is open at the touch down, which takes the touch as Unity's event system gives it.
    /// </summary>
    private static void Drag(Vector2 from, Vector2 to)
    {
        // Five moves: from (0,0) to (10,0), the drags land at x = 2, 4, 6, 8, 10. With down and up
        // this gives seven frames in all.
        const int steps = 5;
        // Checked once, at touch down. A cover that opens during the drag does not stop the later
        // events, and one that closes does not restart them.
        bool covered = UnityEngine.Object.FindObjectsOfType<ScreenCover>().Length > 0;
        Send<IPointerDownHandler>(covered, h => h.OnPointerDown(new PointerEventData { position = from }));
        EngineHost.Frame();
        for (int i = 1; i <= steps; i++)
        {
            Vector2 at = from + (to - from) * ((float)i / steps);
            Send<IDragHandler>(covered, h => h.OnDrag(new PointerEventData { position = at }));
            EngineHost.Frame();
        }
        Send<IPointerUpHandler>(covered, h => h.OnPointerUp(new PointerEventData { position = to }));
        EngineHost.Frame();
    }

    private static void Send<T>(bool covered, Action<T> call)
    {
        if (covered)
        {
            return;
        }
        // ToList takes a snapshot, so handlers that create or destroy objects do not change this
        // pass. Each handler's exception is logged, and the rest are still called.
        foreach (T handler in UnityEngine.Object.FindObjectsOfType<Component>().OfType<T>().ToList())
        {
            try
            {
                call(handler);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>The loaded scene and time scale, then what each active object shows.</summary>
    public static string Show()
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine("scene " + EngineHost.SceneName + ", time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
        // Distinct lists a GameObject once even when it holds several components. Only objects
        // that have at least one active component are found.
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<Component>().Select(c => c.gameObject).Distinct())
        {
            StringBuilder line = new StringBuilder();
            foreach (Component c in go.GetComponents<Component>())
            {
                line.Append(Describe(c));
            }
            // Objects whose components all describe as "" are left out of the dump.
            if (line.Length > 0)
            {
                // Only x and y are checked, so a scale that differs in z alone is not shown.
                if (go.transform.localScale.x != 1 || go.transform.localScale.y != 1)
                {
                    line.Append(" scale " + go.transform.localScale);
                }
                text.AppendLine(Path(go.transform) + ":" + line);
            }
        }
        return text.ToString();
    }

    private static string Describe(Component c)
    {
        Text uiText = c as Text;
        // The colour is printed only when it is not opaque white (1,1,1,1).
        if (uiText != null) return " text \"" + uiText.text + "\"" + (uiText.color.r == 1 && uiText.color.g == 1 && uiText.color.b == 1 && uiText.color.a == 1 ? "" : " " + uiText.color);
        TextMesh mesh = c as TextMesh;
        if (mesh != null) return " text \"" + mesh.text + "\" size " + mesh.fontSize;
        Image image = c as Image;
        // Fill appears only below 1, with two decimals: 0.25 prints " fill 0.25".
        if (image != null) return " image " + (image.sprite == null ? "-" : image.sprite.name) + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + " " + image.color;
        RawImage raw = c as RawImage;
        if (raw != null) return " raw image " + (raw.texture == null ? "-" : raw.texture.name + " " + raw.texture.width + "x" + raw.texture.height) + " " + raw.color;
        SpriteRenderer sprite = c as SpriteRenderer;
        if (sprite != null) return " sprite " + (sprite.sprite == null ? "-" : sprite.sprite.name) + " alpha " + sprite.color.a.ToString("0.00", CultureInfo.InvariantCulture);
        LineRenderer lineRenderer = c as LineRenderer;
        // Lines print only when enabled and holding at least two points, shown first point to
        // last.
        if (lineRenderer != null && lineRenderer.enabled && lineRenderer.positionCount > 1) return " line " + lineRenderer.GetPosition(0) + " -> " + lineRenderer.GetPosition(lineRenderer.positionCount - 1);
        Rigidbody2D body = c as Rigidbody2D;
        if (body != null) return " body at " + (Vector2)body.transform.position + " speed " + body.velocity.magnitude.ToString("0.00", CultureInfo.InvariantCulture);
        ParticleSystem particles = c as ParticleSystem;
        // Particle systems and audio sources print only while alive, playing or muted. Otherwise
        // they fall through to "".
        if (particles != null && particles.IsAlive()) return " particles";
        AudioSource audio = c as AudioSource;
        if (audio != null && (audio.isPlaying || audio.mute)) return " audio" + (audio.isPlaying ? " playing" : "") + (audio.mute ? " muted" : "");
        return "";
    }

    private static string Path(Transform t)
    {
        // Builds the path from the root down by recursion, for example "Managers/block".
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
