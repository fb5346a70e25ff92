/*
 * Shows the weapon name and sprite for the user's current level, refreshed once in Awake or in
 * Start according to refreshOnAwake.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユーザーの現在の武器を表示するコンポーネント
/// </summary>
public class UserWeaponView: MonoBehaviour
{
	public bool refreshOnAwake;

	public Image img;
	public Text txtName;
	// Use this for initialization
	void Awake () 
	{
		if ( refreshOnAwake )
		{
			refersh();
		}
	}
	void Start()
	{
		if ( !refreshOnAwake )
		{
			refersh();		
		}
	}
	
	public void refersh()
	{
		var level = UserData.instance.level;

		txtName.text = UserData.instance.getWeaponName( level );
		img.sprite = UserData.instance.loadWeaponImg( level );

		// This is called only after img has been given its new sprite.
		App.clearUnused();
	}
}
