/*
 * Animates an answer button that EngTest marks as correct, and hides any button with an empty
 * label. choiceThis disables the button, fades it to 0.1 alpha, waits two seconds, fades it back
 * and re-enables it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EngTestAnswer : MonoBehaviour
{
	Text txtWord;
	Image img;
	Button btn;
	RectTransform rect;

	public string word		{ get { return txtWord.text; }}

	// Use this for initialization
	void Start ()
	{
		txtWord = GetComponentInChildren<Text>();
		img = GetComponent<Image>();
		btn = GetComponent<Button>();
		rect = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( string.IsNullOrEmpty(txtWord.text) )
		{
			gameObject.SetActive(false);
			return;
		}

		// The label copies the image's alpha so it fades along with the tween.
		txtWord.color = new Color(
			txtWord.color.r,
			txtWord.color.g,
			txtWord.color.b,
			img.color.a
		);
	}

	public void choiceThis()
	{
		btn.interactable = false;
		LeanTween.alpha(rect, .1f, .5f).setOnComplete(()=>
		{
			StartCoroutine(recover());
		});
	}

	IEnumerator recover()
	{
		yield return new WaitForSeconds(2f);

		LeanTween.alpha(rect, 1f, .5f).setOnComplete(()=>
		{
			btn.interactable = true;
		});
	}

}
