/*
 * Drives the sibling Gauge with a study rate that averages pattern progress and play progress;
 * refresh can be called later to redraw it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Gauge))]
public class ShowStudyRate : MonoBehaviour 
{
	private Gauge gauge;

	// Use this for initialization
	void Start () 
	{
		this.gauge = this.GetComponent<Gauge>();
		this.refresh();
	}

	public void refresh()
	{
		this.gauge.amount = getCurrentStudyRate();
		this.gauge.refresh();
	}
	
	public static float getCurrentStudyRate()
	{
		// Each part is a count over its maximum, so 50 of 100 patterns and 0 plays gives (0.5 + 0)
		// / 2 = 0.25.
		float pattern_rate = ((float)UserData.instance.patterns) / UserData.MAX_PATTERN_COUNT;
		float play_rate = ((float)UserData.instance.plays) / UserData.MAX_WORD_COUNT;

		float amount = (pattern_rate + play_rate) / 2;
		return amount;
	}
}
