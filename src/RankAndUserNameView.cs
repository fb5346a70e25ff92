/*
 * Shows the user's rank name and user name, refreshing once at startup in Awake or in Start
 * depending on refreshOnAwake.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RankAndUserNameView : MonoBehaviour {

    public bool refreshOnAwake = false;

    public Text txtRank;
    public Text txtName;

    void Awake()
    {
        if(refreshOnAwake)refresh();
    }
        
	void Start () {
        if(!refreshOnAwake)refresh();
    }

    public void refresh()
    {
        txtRank.text = UserData.instance.getUserRankName();
        txtName.text = UserData.instance.user_name;
    }
}
