/*
 * The system menu's back action returns to the screen named by back_to by swapping it into the
 * parent fragment; if there is no fragment, nothing happens.
 */
using UnityEngine;
using raldano;
using UnityEngine.UI;
public class RankupPlaysCtrl : MonoBehaviour
{
	public Text title;
	public RankUpTestMenuCtrl.BackTo back_to;

	void Start()
	{
		SystemMenuCtrl.create(transform, null, null, returnToBack);
	}

	void returnToBack()
	{
		var fragment = GetComponentInParent<UIFragmentContent>().fragment;
		if(fragment)
		{
			switch(back_to)
			{
			case RankUpTestMenuCtrl.BackTo.EnglishTrCtrl:
				fragment.changeTo (EnglishTrCtrl.create());
				break;
			case RankUpTestMenuCtrl.BackTo.SpeechTrCtrl:
				fragment.changeTo (SpeechTrCtrl.create());
				break;
			}
		}
	}
}
