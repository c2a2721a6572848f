/*
 * Shows the local time as an hours:minutes clock on a UI panel, using digit sprites cut in Awake
 * from a white texture made by AlphaTextureUtil.MakeWhiteTexture. After a short delay, Start turns
 * the clock on or leaves it off according to a PlayerPrefs flag, and afterwards the c key toggles
 * it and saves the new state. While the clock is on, the ClockSequence coroutine redraws through
 * UpdateDisplay whenever the minute changes. SetBackdrop takes digit and backdrop colors from two
 * tables by the BackdropManager's current index, so both tables need an entry for every index it
 * can return.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ClockDisplay : MonoBehaviour
{
	[SerializeField] private GameObject itsClockPanel;
	[SerializeField] private Image[]    itsDigitImage = new Image[4];
	[SerializeField] private Texture2D  itsDigitAlpha;		// from debug asset
	[SerializeField] private Image      itsColonImage;
	[SerializeField] private Image      itsBackdropImage;

	[SerializeField] private BackdropManager itsBackdrop;	// to get current backdrop index
	[SerializeField] private Color[] itsDigitColor;			// color table
	[SerializeField] private Color[] itsBackdropColor;		// color table

	private Sprite[]   itsDigitSprite = new Sprite[10];
	private Texture2D  itsDigitTexture;

	/// <summary>
	/// Stays INIT until Start runs; Update treats any phase other than OFF as running, so INIT and
	/// QUIT both lead to StopClock on a c press.
	/// </summary>
	private enumClockPhase itsPhase = enumClockPhase.INIT;
	private const string   itsPrefsKey = "UserPrefs_ClockActive";

	private enum enumClockPhase		// clock phase
	{
		INIT,		// initial
		ON,			// clock on
		OFF,		// clock off
		QUIT,		// app quit
	}

	void Awake()
	{
		Vector2		thePivot = new Vector2(0.5f, 0.5f);
		float		thePPU = 200f;
		SpriteMeshType	theMeshType = SpriteMeshType.FullRect;

		itsDigitTexture = AlphaTextureUtil.MakeWhiteTexture(itsDigitAlpha);

		// Digits 0-3, 4-7 and 8-9 sit in three rows of 30x40 cells spaced 32 pixels apart, with
		// rows at y 87, 45 and 3, counted from the bottom of the texture as Sprite.Create expects.
		itsDigitSprite[0] = Sprite.Create(itsDigitTexture, new Rect(  1,  87, 30, 40), thePivot, thePPU, 0, theMeshType);
		itsDigitSprite[1] = Sprite.Create(itsDigitTexture, new Rect( 33,  87, 30, 40), thePivot, thePPU, 0, theMeshType);
		itsDigitSprite[2] = Sprite.Create(itsDigitTexture, new Rect( 65,  87, 30, 40), thePivot, thePPU, 0, theMeshType);
		itsDigitSprite[3] = Sprite.Create(itsDigitTexture, new Rect( 97,  87, 30, 40), thePivot, thePPU, 0, theMeshType);

		itsDigitSprite[4] = Sprite.Create(itsDigitTexture, new Rect(  1,  45, 30, 40), thePivot, thePPU, 0, theMeshType);
		itsDigitSprite[5] = Sprite.Create(itsDigitTexture, new Rect( 33,  45, 30, 40), thePivot, thePPU, 0, theMeshType);
		itsDigitSprite[6] = Sprite.Create(itsDigitTexture, new Rect( 65,  45, 30, 40), thePivot, thePPU, 0, theMeshType);
		itsDigitSprite[7] = Sprite.Create(itsDigitTexture, new Rect( 97,  45, 30, 40), thePivot, thePPU, 0, theMeshType);

		itsDigitSprite[8] = Sprite.Create(itsDigitTexture, new Rect(  1,   3, 30, 40), thePivot, thePPU, 0, theMeshType);
		itsDigitSprite[9] = Sprite.Create(itsDigitTexture, new Rect( 33,   3, 30, 40), thePivot, thePPU, 0, theMeshType);

		// The colon is a 10x40 cell at x 107 in the bottom row, to the right of digit 9.
		itsColonImage.sprite = Sprite.Create(itsDigitTexture, new Rect(107,  3, 10, 40), thePivot, thePPU, 0, theMeshType);
	}

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(0.1f);

		// A missing key reads as 1, so the clock is on by default until the user turns it off.
		if (PlayerPrefs.GetInt(itsPrefsKey, 1) == 1)
		{
			StartClock();
		}
		else
		{
			itsPhase = enumClockPhase.OFF;
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown("c"))
		{
			if (itsPhase == enumClockPhase.OFF)
			{
				StartClock();
				PlayerPrefs.SetInt(itsPrefsKey, 1);
			}
			else
			{
				StopClock();
				PlayerPrefs.SetInt(itsPrefsKey, 0);
			}
		}
	}

	private void StartClock()
	{
		itsPhase = enumClockPhase.ON;
		SetBackdrop();
		itsClockPanel.SetActive(true);
		// Started by name so that StopClock can stop it with the same string; a string-based
		// StopCoroutine only reaches coroutines started by string.
		StartCoroutine("ClockSequence");
	}

	private void StopClock()
	{
		itsPhase = enumClockPhase.OFF;
		itsClockPanel.SetActive(false);
		StopCoroutine("ClockSequence");
	}

	public void SetBackdrop()		// called by this script and SettingManager
	{
		int				theIndex = itsBackdrop.RefCurrentIndex();
		// The same index picks from both color tables, so they must stay the same length as the
		// backdrop set.
		Color			theDigitColor = itsDigitColor[theIndex];

		itsDigitImage[0].color = theDigitColor;
		itsDigitImage[1].color = theDigitColor;
		itsDigitImage[2].color = theDigitColor;
		itsDigitImage[3].color = theDigitColor;
		itsColonImage.color    = theDigitColor;
		itsBackdropImage.color = itsBackdropColor[theIndex];
	}

	private IEnumerator ClockSequence()
	{
		DateTime		theCurrentTime = DateTime.Now;
		int				theOldMinute = theCurrentTime.Minute;

		UpdateDisplay(theCurrentTime.Hour, theOldMinute);

		while (true)
		{
			int				theCurMinute;

			theCurrentTime = DateTime.Now;
			theCurMinute = theCurrentTime.Minute;

			// After a redraw the loop sleeps 59 s, then polls every 0.1 s until the minute
			// changes, so each change shows within about 0.1 s without checking every frame.
			if (theCurMinute != theOldMinute)
			{
				int		theHour = theCurrentTime.Hour;

				UpdateDisplay(theHour, theCurMinute);
				theOldMinute = theCurMinute;
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
				continue;
			}
			yield return new WaitForSeconds(59f);
		}
	}

	private void UpdateDisplay(int theHour, int theMinute)		// theHour:0-23, theMinute:0-59
	{
		// Hours below 10 hide the leading digit: 9:05 shows blank, 9, 0, 5, while 14:07 shows 1,
		// 4, 0, 7. Minutes always use two digits.
		if (theHour < 10)
		{
			itsDigitImage[0].enabled = false;
			itsDigitImage[1].sprite = itsDigitSprite[theHour];
		}
		else
		{
			itsDigitImage[0].enabled = true;
			itsDigitImage[0].sprite = itsDigitSprite[theHour / 10];
			itsDigitImage[1].sprite = itsDigitSprite[theHour % 10];
		}
		itsDigitImage[2].sprite = itsDigitSprite[theMinute / 10];
		itsDigitImage[3].sprite = itsDigitSprite[theMinute % 10];
	}

	public void QuitApp()
	{
		if (itsPhase == enumClockPhase.ON)
		{
			StopClock();
		}
		itsPhase = enumClockPhase.QUIT;
	}
}
