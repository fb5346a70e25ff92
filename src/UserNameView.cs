/*
 * Writes the user's name into a Text once on Start, using either a resource-based or a literal
 * format.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユーザー名を表示するコンポーネント
/// </summary>
public class UserNameView: MonoBehaviour
{
	public Text txtName;
	public string format;
	public bool formatFromResource = true;

	void Start()
	{
		if ( ! txtName )
		{
			txtName = GetComponent<Text>();
		}
		// In this branch, format goes to StringsRes.format rather than string.Format.
		if ( formatFromResource )
		{
			txtName.text = StringsRes.format( format, UserData.instance.user_name );
		}
		else 
		{
			txtName.text = string.Format( format, UserData.instance.user_name );
		}
	}
}
