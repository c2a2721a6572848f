/*
 * On first enable, fills the archive-target and interval dropdowns from the SlideShowController
 * and sets the backdrop dropdown from the BackdropManager, then forwards user changes to those
 * objects. When the controller reports a negative target, a lost entry is appended and selected,
 * and the list without it is saved so the first user choice can rebuild the dropdown. Backdrop
 * changes also go straight to ClockDisplay.SetBackdrop so the clock colors follow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingManager : MonoBehaviour
{
	[SerializeField] private SlideShowController itsMasterController;
	[SerializeField] private BackdropManager     itsBackdropManager;

	[SerializeField] private Dropdown   itsTargetDropdown;
	[SerializeField] private Dropdown   itsIntervalDropdown;
	[SerializeField] private Dropdown   itsBackdropDropdown;
	[SerializeField] private ClockDisplay itsClockDisplay;		// MenuManager を介さず直接連絡する

	private bool                        itsReadyFlag = false;

	private List<string>                itsOptionListSave;
	private bool                        itsLostFlag = false;

	private void OnEnable()
	{
		// Only the first enable builds the lists; reopening keeps the current dropdown state.
		if (itsReadyFlag == false)
		{
			int                 thePresent;
			List<string>        theOptionList = new List<string>();

			// Dropdown list of archive-file

			itsTargetDropdown.ClearOptions();

			string[]	theDirEntry = itsMasterController.RefEntryName();

			// With no entries the dropdown holds a single message option and is disabled, so no
			// target can be chosen.
			if (theDirEntry == null)		// No directory found.
			{
				theOptionList.Add("フォルダが有りません。");
				itsTargetDropdown.AddOptions(theOptionList);
				itsTargetDropdown.interactable = false;
				itsTargetDropdown.SetValueWithoutNotify(0);
			}
			else
			{
				// The lost entry goes at index Length, just past the real entries.
				int				thePresentWhenLost = theDirEntry.Length;

				foreach(string theOne in theDirEntry)
				{
					theOptionList.Add(theOne);
				}
				thePresent = itsMasterController.RefFileTarget();

				if (thePresent < 0)			// File-Entry has been lost.
				{
					itsOptionListSave = new List<string>(theOptionList);
					theOptionList.Add("〈行方不明〉");
					itsLostFlag = true;
				}

				itsTargetDropdown.AddOptions(theOptionList);
				// For example, with 3 entries and a lost target, options 0-2 are the entries and
				// option 3, the lost entry, is selected.
				itsTargetDropdown.SetValueWithoutNotify(itsLostFlag ? thePresentWhenLost : thePresent);
			}

			// Dropdown list of interval-time

			itsIntervalDropdown.ClearOptions();
			theOptionList.Clear();

			int[]		theIntervalTable = itsMasterController.RefIntervalTable ();

			foreach (int theInterval in theIntervalTable)
			{
				theOptionList.Add(theInterval.ToString() + "秒");
			}
			itsIntervalDropdown.AddOptions(theOptionList);
			// The interval index points into RefIntervalTable, whose values appear as seconds.
			itsIntervalDropdown.SetValueWithoutNotify(itsMasterController.RefIntervalIndex());

			// set backdrop-value

			itsBackdropDropdown.SetValueWithoutNotify(itsBackdropManager.RefCurrentIndex());

			itsReadyFlag = true;
		}
	}

	public void ChangeTargetDropdown(int theIndex)		// called by user operation
	{
		// Drops the lost entry on the first user choice; the real entries keep their indexes
		// because the lost entry came after them.
		if (itsLostFlag)
		{
			itsTargetDropdown.ClearOptions();
			itsTargetDropdown.AddOptions(itsOptionListSave);	// options without lost-file entry
			itsOptionListSave = null;
			itsTargetDropdown.SetValueWithoutNotify(theIndex);
			itsLostFlag = false;
		}
		itsMasterController.ChangeTarget(theIndex);
	}

	public void ChangeIntervalDropdown(int theIndex)	// called by user operation
	{
		itsMasterController.ChangeInterval(theIndex);
	}

	public void ChangeBackdropDropdown(int theIndex)	// called by user operation
	{
		itsBackdropManager.ChangeAlterSprite(theIndex);
		// Clock colors are refreshed directly from here so they match the new backdrop index at
		// once.
		itsClockDisplay.SetBackdrop();
	}

	public void ClearSlide()							// called by user operation
	{
		itsMasterController.ClearSlide();
	}

	public void CloseSetting()
	{
		gameObject.SetActive(false);
		itsMasterController.UiClosed();
	}
}
