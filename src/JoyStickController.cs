/*
 * Forwards presses from four on-screen direction buttons to the optional OnAction callbacks. A
 * single IsActive flag gates all four: StopJoyStick and PlayJoyStick toggle it, and Start sets it
 * once the buttons are subscribed. The same pattern repeats for each direction: return while
 * inactive, then invoke the matching Action if a listener is attached. Nothing is forwarded before
 * Start runs.
 */
using UnityEngine;

public class JoyStickController : Rooster.SingletonGame<JoyStickController>
{
	public tk2dButton buttonUp;
	public tk2dButton buttonDown;
	public tk2dButton buttonLeft;
	public tk2dButton buttonRight;

	public System.Action OnActionUp;
	public System.Action OnActionDown;
	public System.Action OnActionLeft;
	public System.Action OnActionRight;

	/// <summary>
	/// False until Start and after StopJoyStick; true after PlayJoyStick.
	/// </summary>
	bool IsActive;

	void Start ()
	{
		buttonUp.ButtonDownEvent += OnClickUp;
		buttonDown.ButtonDownEvent += OnClickDown;
		buttonLeft.ButtonDownEvent += OnClickLeft;
		buttonRight.ButtonDownEvent += OnClickRight;			
		IsActive = true;
	}

	private void OnClickRight (tk2dButton source)
	{
		if (!IsActive) {
			return;
		}
		if (OnActionRight != null) {
			OnActionRight ();
		}
	}

	private void OnClickLeft (tk2dButton source)
	{
		if (!IsActive) {
			return;
		}
		if (OnActionLeft != null) {
			OnActionLeft ();
		}
	}

	private void OnClickDown (tk2dButton source)
	{
		if (!IsActive) {
			return;
		}
		if (OnActionDown != null) {
			OnActionDown ();
		}
	}

	private void OnClickUp (tk2dButton source)
	{
		if (!IsActive) {
			return;
		}
		if (OnActionUp != null) {
			OnActionUp ();
		}
	}

	public void StopJoyStick ()
	{
		IsActive = false;
	}

	public void PlayJoyStick ()
	{
		IsActive = true;
	}
}
