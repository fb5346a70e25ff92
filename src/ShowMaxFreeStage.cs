/*
 * On start, fills the sibling Text with the formatted maximum free stage, but only when that
 * maximum is above 3.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ShowMaxFreeStage : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
		if (!(UserData.instance.free_stage_max > 3))
			return;

		Text text_label = this.GetComponent<Text> ();
		if(!!text_label)
		{
			text_label.text = StringsRes.format("FMT_MAX_FREE_STAGE", UserData.instance.free_stage_max);
		}
	}
}
