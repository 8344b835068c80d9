using UnityEngine;

public enum Swipe { None, Left, Right, Ended };

/// <summary>
/// Reads the pointer each frame for the skins carousel: while it is held and moves sideways the
/// direction is Left or Right and SwipeLength is the move since the last frame in screen widths;
/// the frame it is released gives Ended, for one frame.
/// </summary>
public class SwipeManager : MonoBehaviour
{
	public static Swipe swipeDirection;
	public static float SwipeLength;

	private float lastX;

	void Update ()
	{
		swipeDirection = Swipe.None;
		SwipeLength = 0;

		if (Input.GetMouseButtonDown (0))
		{
			lastX = Input.mousePosition.x;
		}
		else if (Input.GetMouseButton (0))
		{
			float dx = Input.mousePosition.x - lastX;
			lastX = Input.mousePosition.x;
			if (dx != 0)
			{
				swipeDirection = dx < 0 ? Swipe.Left : Swipe.Right;
				SwipeLength = Mathf.Abs (dx) / Screen.width;
			}
		}
		else if (Input.GetMouseButtonUp (0))
		{
			swipeDirection = Swipe.Ended;
		}
	}
}
