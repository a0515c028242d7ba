// Stand-in for the NGUI plug-in, not the plug-in: labels, sprites, a grid that lays out its active
// children in rows, AddChild, and buttons that call the handlers the scene wired to them.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISprite : MonoBehaviour
{
    public string spriteName;
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200;
    public float cellHeight = 200;
    public int maxPerLine;

    public void Reposition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                int column = maxPerLine > 0 ? index % maxPerLine : index;
                int row = maxPerLine > 0 ? index / maxPerLine : 0;
                child.localPosition = new Vector3(column * cellWidth, -row * cellHeight);
                index++;
            }
        }
    }
}

public class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = Vector3.zero;
        go.layer = parent.layer;
        return go;
    }
}

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate item in list)
        {
            item.callback();
        }
    }
}

/// <summary>
/// A click sends OnClick to the object clicked; the button then calls what onClick holds.
/// </summary>
public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        EventDelegate.Execute(onClick);
    }
}
