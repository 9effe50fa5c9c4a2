/*
 * Shows a hit rating banner: Nice, Great and Excellent each put one sprite on both images and
 * activate the object, while any other score hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitText : MonoBehaviour
{
	public Sprite niceSprite;
	public Sprite greatSprite;
	public Sprite excellentSprite;

	public Image hitText;
	public Image hitText2;

	public void Show(CatchCore.Score score)
	{
		switch (score)
		{
			case CatchCore.Score.Nice:
				hitText.sprite = niceSprite;
				hitText2.sprite = niceSprite;
				gameObject.SetActive(true);
				break;
			case CatchCore.Score.Great:
				hitText.sprite = greatSprite;
				hitText2.sprite = greatSprite;
				gameObject.SetActive(true);
				break;
			case CatchCore.Score.Excellent:
				hitText.sprite = excellentSprite;
				hitText2.sprite = excellentSprite;
				gameObject.SetActive(true);
				break;
			// Scores without a sprite hide the banner rather than leave an earlier one visible.
			default:
				gameObject.SetActive(false);
				break;
		}
	}
}
