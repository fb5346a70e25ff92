/*
 * Shows the avatar for a level on the attached Image. It refreshes once at startup, in Awake or in
 * Start depending on refreshOnAwake.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class NextAvatarView : MonoBehaviour {
    Image imgOutput;

    public bool refreshOnAwake = false;

    Image getImageComponet()
    {
        if(!imgOutput){
            imgOutput = GetComponent<Image>();
        }
        return imgOutput;
    }

    void Awake()
    {
        if(refreshOnAwake)refresh();
    }
        
	void Start () {
        if(!refreshOnAwake)refresh();
    }

    public void refresh()
    {
        refresh(UserData.instance.level);
    }

    public void refresh(int level)
    {
        string filename = UserData.instance.getAvatarFilename_byLevel(level);
        if(Defines.Build.DEBUG_MODE){
            UnityEngine.Debug.Log("load avatar: " + filename);
        }

        // If no sprite is found, the Image keeps its current sprite and color. Otherwise the black
        // tint multiplies the sprite, so only its shape shows as a silhouette.
        var sprite = SpriteLoader.loadOrFindSprite(Defines.Path.BASIC_DATA + filename);
        if(sprite){
            Image img_target = getImageComponet();
            img_target.sprite = sprite;
            img_target.color = Color.black;
        }
        App.clearUnused();

    }
}
