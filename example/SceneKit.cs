using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds scene objects the way the game's scenes hold them; art is blank placeholders named after
/// the field that holds them.
/// </summary>
public static class SceneKit
{
    public static GameObject Object(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
        }
        go.SetActive(active);
        return go;
    }

    public static GameObject At(this GameObject go, float x, float y)
    {
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    public static GameObject Scaled(this GameObject go, float scale)
    {
        go.transform.localScale = new Vector3(scale, scale, scale);
        return go;
    }

    /// <summary>Marks a panel drawn over the table: while it is open, it takes every touch.</summary>
    public static GameObject Covering(this GameObject go)
    {
        go.AddComponent<ScreenCover>();
        return go;
    }

    public static Sprite Art(string name)
    {
        return new Sprite(name);
    }

    public static Image Image(string name, GameObject parent, string sprite = null)
    {
        Image image = Object(name, parent).AddComponent<Image>();
        image.sprite = Art(sprite ?? name);
        return image;
    }

    public static Text Text(string name, GameObject parent, string text)
    {
        Text label = Object(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static AudioSource Audio(string name, GameObject parent, bool loop = false)
    {
        AudioSource source = Object(name, parent).AddComponent<AudioSource>();
        source.loop = loop;
        return source;
    }

    /// <summary>A popup: the root, and its back panel at scale 0 until the game opens it.</summary>
    public static GameObject PopUp(string name, GameObject parent, out GameObject back, bool active = false)
    {
        GameObject popUp = Object(name, parent, active).Covering();
        back = Object(name.Replace("PopUp", "") + "Back", popUp).Scaled(0);
        back.AddComponent<Image>().sprite = Art(back.name);
        return popUp;
    }
}

/// <summary>A screen-covering panel's raycast target, as Unity's event system sees it.</summary>
public sealed class ScreenCover : MonoBehaviour
{
}
