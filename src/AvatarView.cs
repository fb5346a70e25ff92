/*
 * Shows the user's rank avatar on the attached Image: refresh builds a file name from a rank and
 * UserData's sex, loads that sprite under the basic data path and assigns it. The refreshOnAwake
 * flag picks whether the first automatic refresh runs in Awake or in Start.
 */
using UnityEngine;
using raldano;
using UnityEngine.UI;

[RequireComponent (typeof(Image))]
public class AvatarView : MonoBehaviour {

	Image imgOutput;

	public bool refreshOnAwake;

	/// <summary>
	/// Caches the Image on first use so later refreshes skip GetComponent.
	/// </summary>
	Image getImageComponet()
	{
		if (!imgOutput)
		{
			imgOutput = GetComponent<Image> ();
		}
		return imgOutput;
	}

    void Awake () 
	{
        if (refreshOnAwake)
        {
            refresh();
        }
	}

    void Start()
    {
        if (!refreshOnAwake)
        {
            refresh();
        }
    }

    public void refresh()
    {
        refresh(UserData.instance.rank);
    }

    public void refresh(int rank)
    {
        string avatar_path = UserData.instance.getAvatarFilename(rank, UserData.instance.sex);

        if (Defines.Build.DEBUG_MODE)
        {
            Debug.Log("load avatar: " + avatar_path);
        }

        Sprite sprite = SpriteLoader.loadOrFindSprite(Defines.Path.BASIC_DATA + avatar_path);

        // With no sprite found, the Image keeps its current sprite and color; otherwise white
        // makes the sprite show untinted.
        if (sprite)
        {
            Image img = getImageComponet();
            img.sprite = sprite;
            img.color = Color.white;
        }

        App.clearUnused();
    }
}
