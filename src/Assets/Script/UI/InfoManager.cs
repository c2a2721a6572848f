/*
 * The i key toggles an info panel showing the slide count, the load time, the latest file name and
 * how many names have arrived since the last count. SetSlideCount and SetFileName refresh the text
 * while the panel is open. While it is open, Update places the panel at one of two heights,
 * depending on whether a separate message object is active. Both heights are recorded in Start
 * from local positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoManager : MonoBehaviour
{
	[SerializeField] private Text       itsTextField;
	[SerializeField] private GameObject itsPanel;
	[SerializeField] private GameObject itsMessage;

	private string      itsSlideInfo = "?";
	private string      itsFileName  = "?";
	private int         itsFileCounter;

	private Transform   itsPanelTransform;
	private Vector3     itsPosition;
	private float       itsPosY1;
	private float       itsPosY2;

	private bool        itsActiveFlag  = false;
	/// <summary>
	/// Starts true to match the panel's starting height, itsPosY1, so nothing moves while the
	/// message is still up.
	/// </summary>
	private bool        itsMessageFlag = true;

	private void Start()
	{
		itsPanelTransform = itsPanel.transform;
		itsPosition = itsPanelTransform.localPosition;
		itsPosY1 = itsPosition.y;
		itsPosY2 = itsMessage.transform.localPosition.y;
	}

	private void Update()
	{
		if (Input.GetKeyDown("i"))
		{
			if (itsActiveFlag)
			{
				itsActiveFlag = false;
			}
			else
			{
				itsActiveFlag = true;
				SetInfoText();
			}
			itsPanel.SetActive(itsActiveFlag);
		}

		if (itsActiveFlag)
		{
			// While the message shows, the panel keeps its own height; once the message is gone,
			// the panel takes the message's height. The flag limits transform writes to the moment
			// this changes.
			if (itsMessage.activeInHierarchy)
			{
				if (itsMessageFlag == false)
				{
					itsPosition.y = itsPosY1;
					itsPanelTransform.localPosition = itsPosition;
					itsMessageFlag = true;
				}
			}
			else
			{
				if (itsMessageFlag)
				{
					itsPosition.y = itsPosY2;
					itsPanelTransform.localPosition = itsPosition;
					itsMessageFlag = false;
				}
			}
		}
	}

	private void SetInfoText()
	{
		itsTextField.text = itsSlideInfo + itsFileName + " (" + itsFileCounter.ToString() + ")";
	}

	public void SetSlideCount(int theSlideCount, float theLoadTime)		// called from SlideFileAccess.SelectTarget()
	{
		// For example, 12 slides loaded in 0.0342 s give "12 files / 34ms > ". The file counter
		// restarts for the new set.
		itsSlideInfo = theSlideCount.ToString() + " files / " + Mathf.RoundToInt(theLoadTime * 1000f).ToString() + "ms > ";
		itsFileCounter = 0;

		if (itsActiveFlag)
		{
			SetInfoText();
		}
	}

	public void SetFileName(string theValue)
	{
		itsFileName = theValue;
		// Counts SetFileName calls since the last SetSlideCount.
		itsFileCounter++;

		if (itsActiveFlag)
		{
			SetInfoText();
		}
	}

	public void QuitApp()
	{
		if (itsActiveFlag)
		{
			itsActiveFlag = false;
			itsPanel.SetActive(false);
		}
	}
}
