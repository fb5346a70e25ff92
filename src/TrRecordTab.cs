/*
 * Tab button for one record category. Selecting it disables its own button and moves it to the end
 * of the sibling order, and re-enables every other tab and moves each to the front. It then swaps
 * targetFragment to that category's record prefab and hands its date text to the new
 * TrRecordContentView before refreshing it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


[RequireComponent(typeof(Button))]
public class TrRecordTab : MonoBehaviour {
    public BrainDocResult.Tab tabID;

    public UIFragment targetFragment;

    Button btnTab;

    public Text txtDate;

    public Button getButton()
    {
        if(!btnTab) btnTab = GetComponent<Button>();
        return btnTab;
    }

    void Start () {
        
    }

    public void selectThis()
    {
        getButton().interactable = false;
        transform.SetAsLastSibling();

        var tabs = transform.parent.GetComponentsInChildren<TrRecordTab>();
        foreach(var t in tabs){
            if(t != this){
                t.getButton().interactable = true;
                // Each tab moved here goes to index 0, so the unselected tabs end up in the
                // reverse of the order in which they were found.
                t.transform.SetAsFirstSibling();
            }
        }

        openTab();
    }

    void openTab()
    {
        string prefab_name;

        switch(tabID){
        case BrainDocResult.Tab.BRAIN:
            prefab_name = "TrRecord_BrainDoc";
            break;
        case BrainDocResult.Tab.TODAY:
            prefab_name = "TrRecord_Today";
            break;
        case BrainDocResult.Tab.ENGLISH:
            prefab_name = "TrRecord_EngTest";
            break;
        case BrainDocResult.Tab.SPEED_3:
            prefab_name = "TrRecord_Speed3min";
            break;
        case BrainDocResult.Tab.SPEED_5:
            prefab_name = "TrRecord_Speed5min";
            break;            
        case BrainDocResult.Tab.TOTAL:
        default:
            prefab_name = "TrRecord_Total";
            break;
        }

        var ui_root = targetFragment.changeTo(prefab_name);
        // If the fragment returns no object, or the object has no TrRecordContentView, the tab
        // opens without filling in records.
        if(ui_root){
            var content = ui_root.GetComponent<TrRecordContentView>();
            if(content){
                content.txtDate = txtDate;
                content.refresh();
            }
        }
    }

}
