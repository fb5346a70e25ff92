/*
 * Holds one list slot's level selector and exam button, and refreshes whichever of the two is
 * active.
 */
using UnityEngine;

public class PlaysItemCtrl : MonoBehaviour
{
	public PlaysListScrollCtrl controller;
	public PlaysLvSelector playsLvCtrl;
	public RankUpTestButton rankUpTestCtrl;

	public void refresh()
	{
		if(playsLvCtrl.gameObject.activeSelf)
			playsLvCtrl.refresh();
		if(rankUpTestCtrl.gameObject.activeSelf)
			rankUpTestCtrl.refresh();
	}
}
