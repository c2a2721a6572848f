/*
 * Shows a title with the application version for 12 s, hides it, shows four guide images 0.2 s
 * later, and deactivates its own object after another 30 s. The guide sprites come from a white
 * texture built from an alpha texture. If the object is activated again later, OnEnable runs a
 * shorter sequence that hides it after 10 s. itsSleepingFlag records that a sequence has finished,
 * so the first OnEnable, which runs before Start, does not start the short one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MessageManager : MonoBehaviour
{
	[SerializeField] private Text		itsTextField;
	[SerializeField] private GameObject	itsGuideImages;
	[SerializeField] private Texture2D  itsGuideAlpha;	// from debug asset

	private Texture2D  itsBaseTexture;

	private bool       itsSleepingFlag = false;

	private void Awake()		// generate sprites and apply to Image components
	{
		Transform	theFolder = itsGuideImages.transform;
		// Each guide must be a direct child with exactly this name; otherwise Find returns null
		// and GetComponent throws here.
		Image		theGuideImage0 = theFolder.Find("Guide0").GetComponent<Image>();
		Image		theGuideImage1 = theFolder.Find("Guide1").GetComponent<Image>();
		Image		theGuideImage2 = theFolder.Find("Guide2").GetComponent<Image>();
		Image		theGuideImage3 = theFolder.Find("Guide3").GetComponent<Image>();

		Vector2		thePivot = new Vector2(0.5f, 0.5f);
		float		thePPU = 100f;
		SpriteMeshType	theMeshType = SpriteMeshType.FullRect;

		itsBaseTexture = AlphaTextureUtil.MakeWhiteTexture(itsGuideAlpha);

		// Four 16-pixel-high strips stacked from y 48 down to y 0, each with its own width.
		theGuideImage0.sprite = Sprite.Create(itsBaseTexture, new Rect(  0, 48, 114, 16), thePivot, thePPU, 0, theMeshType);
		theGuideImage1.sprite = Sprite.Create(itsBaseTexture, new Rect(  0, 32, 120, 16), thePivot, thePPU, 0, theMeshType);
		theGuideImage2.sprite = Sprite.Create(itsBaseTexture, new Rect(  0, 16,  82, 16), thePivot, thePPU, 0, theMeshType);
		theGuideImage3.sprite = Sprite.Create(itsBaseTexture, new Rect(  0,  0, 112, 16), thePivot, thePPU, 0, theMeshType);
	}

	private IEnumerator Start()
	{
		itsTextField.text = "貼り雑ぜ ver." + Application.version;

		yield return new WaitForSeconds(12f);
		itsTextField.enabled = false;

		yield return new WaitForSeconds(0.2f);
		itsGuideImages.SetActive(true);

		yield return new WaitForSeconds(30f);

		// Deactivating stops the coroutine only at its next yield, so the following line still
		// runs and arms the flag for the next OnEnable.
		gameObject.SetActive(false);
		itsSleepingFlag = true;
	}

	private void OnEnable()
	{
		if (itsSleepingFlag == true)
		{
			itsSleepingFlag = false;
			StartCoroutine("ForceDisplaySequence");
		}
	}

	private IEnumerator ForceDisplaySequence()
	{
		yield return new WaitForSeconds(10f);

		gameObject.SetActive(false);
		itsSleepingFlag = true;
	}
}
