/*
 * Radio-style option button whose selected state is stored in PlayerPrefs under prefName.
 * Selecting it clears every other OptionRadioButton under the same parent. The selected button is
 * made non-interactable so it can't be pressed again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class OptionRadioButton : MonoBehaviour {

    public string prefName = "";
    public Color32 selectedColor;
    public Color32 normalColor;

    public bool defaultIsTrue = false;

    Button btn;

    Button getButton()
    {
        if(!btn) btn = GetComponent<Button>();
        return btn;
    }

    void Start()
    {
        // A stored value of 1 means selected; when nothing is stored, defaultIsTrue decides.
        refresh(PlayerPrefs.GetInt(prefName, defaultIsTrue ? 1 : 0) == 1);
    }

    public void refresh(bool selected)
    {
        getButton().interactable = !selected;
        PlayerPrefs.SetInt(prefName, selected ? 1 : 0);

        var txt = getButton().GetComponentInChildren<Text>();
        if(selected)
        {
            txt.color = selectedColor;
        }
        else
        {
            txt.color = normalColor;
        }
    }

    public void selectedThis(){
        getButton().interactable = false;
        refresh(true);

        var btns = transform.parent.GetComponentsInChildren<OptionRadioButton>();

        foreach(var b in btns){
            // GetComponentsInChildren on the parent also returns this button, so it is skipped
            // here.
            if(b != this) b.refresh(false);
        }
    }
}
