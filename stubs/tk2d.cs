// Stand-in for the 2D Toolkit plug-in, not the plug-in: sprites and animators keep the name they
// were set to, text meshes their text, and buttons raise their events from the host's input.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    public string spriteName;

    public void SetSprite(string name)
    {
        spriteName = name;
    }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public string clipName;
    public bool Playing { get; private set; }

    public void Play(string name)
    {
        clipName = name;
        Playing = true;
    }

    public void Stop()
    {
        Playing = false;
    }
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text;
}

public class tk2dButton : MonoBehaviour
{
    public delegate void ButtonHandlerDelegate(tk2dButton source);

    public event ButtonHandlerDelegate ButtonDownEvent;
    public event ButtonHandlerDelegate ButtonUpEvent;
    public event ButtonHandlerDelegate ButtonAutoFireEvent;

    private bool held;
    private bool wasHeld;

    /// <summary>
    /// The host's input: the button reads it in its next Update.
    /// </summary>
    public void Press()
    {
        held = true;
    }

    public void Release()
    {
        held = false;
    }

    /// <summary>
    /// Down when pressed, auto-fire in every frame it is held, up when let go.
    /// </summary>
    void Update()
    {
        if (held && !wasHeld && ButtonDownEvent != null)
        {
            ButtonDownEvent(this);
        }
        if (held && ButtonAutoFireEvent != null)
        {
            ButtonAutoFireEvent(this);
        }
        if (!held && wasHeld && ButtonUpEvent != null)
        {
            ButtonUpEvent(this);
        }
        wasHeld = held;
    }
}
