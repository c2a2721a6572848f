/*
 * Sizes a tiled backdrop sprite to cover the screen and swaps it among an inspector-set list,
 * saving the chosen index in PlayerPrefs so that Start restores it on the next launch.
 */
using UnityEngine;

public class BackdropManager : MonoBehaviour
{
	[SerializeField] Sprite[] itsAlterSprite;

	int itsBackdropIndex;

	void Start()
	{
		// Screen pixels are divided by 64 and rounded up, so 1920x1080 gives a size of 30x17.
		float w_sizeX = Mathf.Ceil(Screen.width / 64.0f);
		float w_sizeY = Mathf.Ceil(Screen.height / 64.0f);
		GetComponent<SpriteRenderer>().size = new Vector2(w_sizeX, w_sizeY);

		ChangeAlterSprite(PlayerPrefs.GetInt("UserPrefs_BackdropIndex", 0));
	}

	public void ChangeAlterSprite(int theIndex)
	{
		// The field starts at 0, so a saved index of 0 assigns nothing at Start and the renderer
		// keeps its scene sprite.
		if (theIndex != itsBackdropIndex && 0 <= theIndex && theIndex < itsAlterSprite.Length){
			itsBackdropIndex = theIndex;
			GetComponent<SpriteRenderer>().sprite = itsAlterSprite[itsBackdropIndex];
			PlayerPrefs.SetInt("UserPrefs_BackdropIndex", itsBackdropIndex);
		}
	}

	public Sprite[] RefAlterSprite()
	{
		return itsAlterSprite;
	}

	public int RefCurrentIndex()
	{
		return itsBackdropIndex;
	}
}
