// Stand-in for the Easy Touch Controls D-pad, not the plug-in: the host holds one direction at a
// time and the pad raises its events from that.
using UnityEngine;
using UnityEngine.Events;

public class ETCDPad : MonoBehaviour
{
    public UnityEvent OnPressUp = new UnityEvent();
    public UnityEvent OnPressDown = new UnityEvent();
    public UnityEvent OnPressLeft = new UnityEvent();
    public UnityEvent OnPressRight = new UnityEvent();
    public UnityEvent onMoveStart = new UnityEvent();
    public UnityEvent onMoveEnd = new UnityEvent();

    private string held;
    private bool moving;

    /// <summary>
    /// The host's input: "up", "down", "left" or "right", read in the pad's next Update.
    /// </summary>
    public void Hold(string direction)
    {
        held = direction;
    }

    public void Release()
    {
        held = null;
    }

    /// <summary>
    /// Move start when a direction is first held, that direction's press in every frame it is
    /// held, move end when let go.
    /// </summary>
    void Update()
    {
        if (held != null)
        {
            if (!moving)
            {
                moving = true;
                onMoveStart.Invoke();
            }
            (held == "up" ? OnPressUp : held == "down" ? OnPressDown : held == "left" ? OnPressLeft : OnPressRight).Invoke();
        }
        else if (moving)
        {
            moving = false;
            onMoveEnd.Invoke();
        }
    }
}
