/*
 * On a listed platform only this component is removed; elsewhere the whole object is destroyed.
 */
using UnityEngine;

public class ShowWhenPlatform : MonoBehaviour {
	public RuntimePlatform[] platforms;

	void Awake(){
		foreach(var plt in platforms){
			if(plt == Application.platform){
				Destroy(this);
				return;
			}
		}

		Destroy(this.gameObject);
	}
}
