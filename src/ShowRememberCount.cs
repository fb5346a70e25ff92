/*
 * Sets the sibling Gauge from the stored recent exam correct rate, on start and whenever refresh
 * is called again.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Gauge))]
public class ShowRememberCount : MonoBehaviour 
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
		// The stored rate is divided by 100, so a stored 75 gives a gauge amount of 0.75.
		this.gauge.amount = UserData.instance.last_3exam_correct_rate / 100f;
		this.gauge.refresh();
	}
}
