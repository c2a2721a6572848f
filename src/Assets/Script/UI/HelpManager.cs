/*
 * Shows one of four help pages, loaded from text assets, and disables the page button of the page
 * on show. Closing hides the object and tells the SlideShowController.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpManager : MonoBehaviour
{
	[SerializeField] private SlideShowController itsMasterController;

	[SerializeField] private Text      itsHelpField;
	[SerializeField] private Button[]  itsPageButton = new Button[4];
	[SerializeField] private TextAsset[] itsHelpText = new TextAsset[4];
	private string[]				   itsHelpString = new string[4];

	private bool                       itsReadyFlag = false;

	private void OnEnable()
	{
		// Runs only on the first enable, so reopening help keeps whichever page was last shown.
		if (itsReadyFlag == false)
		{
			itsHelpString[0] = itsHelpText[0].text;
			itsHelpString[1] = itsHelpText[1].text;
			itsHelpString[2] = itsHelpText[2].text;
			itsHelpString[3] = itsHelpText[3].text;

			MovePage(0);

			itsReadyFlag = true;
		}
	}

	public void CloseHelp()
	{
		gameObject.SetActive(false);
		itsMasterController.UiClosed();
	}

	public void MovePage(int theIndex)
	{
		itsHelpField.text = itsHelpString[theIndex];

		// theIndex must be 0-3; only the button of the current page is disabled.
		itsPageButton[0].interactable = (theIndex != 0);
		itsPageButton[1].interactable = (theIndex != 1);
		itsPageButton[2].interactable = (theIndex != 2);
		itsPageButton[3].interactable = (theIndex != 3);
	}
}
