/*
 * Turns a press held on a 2D collider into long-press events. A press schedules OnLongPress after
 * holdTime seconds and raises the started event. Release, leaving the collider, or a camera drag
 * cancels the scheduled call and raises the canceled event.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raises new long press events on game objects. A Collider is required for this script to work.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class LongPressSpriteController : MonoBehaviour
{
	/// <summary>
	/// True while a press is pending, so mouse-up and exit cancel only an active press.
	/// </summary>
	private bool longPressStarted;
	
	
	[SerializeField]
	[Tooltip("How long must pointer be down on this object to trigger a long press")]
	private float holdTime = 1f;
	
	
	public UnityEvent onLongPressTriggered = new UnityEvent();
	public UnityEvent onLongPressStarted = new UnityEvent();
	public UnityEvent onLongPressCanceled = new UnityEvent();
	
	
	void OnMouseDown()
	{
		// A press during a camera drag is canceled at once, raising canceled without started.
		if (DragCameraController.draggingCamera) {
			CancelLongPress();
			return;
		}
		
		longPressStarted = true;
		// Invoke schedules by method name, so renaming OnLongPress means changing this string and
		// the one in CancelLongPress.
		Invoke("OnLongPress", holdTime);
		onLongPressStarted.Invoke();
	}
	
	void OnMouseUp()
	{
		if (longPressStarted) {
			CancelLongPress();
		}
	}
	
	void OnMouseExit()
	{
		if (longPressStarted) {
			CancelLongPress();
		}
	}
	
	void OnLongPress()
	{
		// Checked again when the hold time ends, since a drag may have begun meanwhile.
		if (DragCameraController.draggingCamera) {
			CancelLongPress();
			return;
		}

		onLongPressTriggered.Invoke();
		// Clearing the flag keeps the later mouse-up from raising a cancel.
		longPressStarted = false;
    }
    
    void CancelLongPress()
    {
    	CancelInvoke("OnLongPress");
		onLongPressCanceled.Invoke();
    	longPressStarted = false;
    }
}
