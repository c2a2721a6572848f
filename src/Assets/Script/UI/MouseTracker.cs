/*
 * In auto mode, hides the mouse cursor once it has stayed still for about a second and shows it
 * again when the mouse moves. The Start coroutine samples the mouse every 0.1 s and pushes the
 * deadline itsAutoLimit one second ahead when the mouse has moved more than 5 pixels since the
 * last sample. Update compares the time against that deadline.
 */
using UnityEngine;
using System.Collections;

public class MouseTracker : MonoBehaviour
{
	private bool       itsCursorFlag = true;
	private bool       itsAutoMode   = false;
	private float      itsAutoLimit  = float.PositiveInfinity;

	private IEnumerator Start()
	{
		Vector3		theLastPosition = Input.mousePosition;

		while (true)
		{
			yield return new WaitForSeconds(0.1f);
			Vector3		theCurPosition = Input.mousePosition;

			if (itsAutoMode)
			{
				if (5f < (theCurPosition - theLastPosition).magnitude)
				{
					itsAutoLimit = Time.time + 1f;
				}
			}
			theLastPosition = theCurPosition;
		}
	}

	private void Update()
	{
		if (itsAutoMode)
		{
			if (Time.time > itsAutoLimit)
			{
				if (itsCursorFlag)
				{
					itsCursorFlag = false;
					Cursor.visible = false;
				}
			}
			else if (itsCursorFlag == false)
			{
				itsCursorFlag = true;
				Cursor.visible = true;
			}
		}
	}

	public void SetAutoMode(bool theValue)
	{
		if (theValue != itsAutoMode)
		{
			itsAutoMode = theValue;

			if (itsAutoMode)
			{
				// On entering auto mode the cursor hides after 0.25 s unless the mouse moves
				// first.
				itsAutoLimit = Time.time + 0.25f;
			}
			else
			{
				Cursor.visible = true;
				// An infinite deadline keeps Update's hide branch from firing until auto mode is
				// entered again.
				itsAutoLimit = float.PositiveInfinity;
			}
		}
	}
}
