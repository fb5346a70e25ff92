/*
 * Shows training records on a tabbed result screen. On start it can fold a pending temporary
 * record into the stored record. It then sets the title and selects the requested tab, and the
 * matching child TrRecordTab opens that tab's content. Record paging goes to the
 * TrRecordContentView under resultFragment, and the system menu's return action closes the screen.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BrainDocResult : TrainingCtrlBase {
    public const string PREFAB_NAME = "BrainResult";

    public enum Tab
    {
        TOTAL,
        BRAIN,
        SPEED_3,
        SPEED_5,
        ENGLISH,
        TODAY
    }
    public UIFragment resultFragment;

    public Text txtTitle;

    public static BrainDocResult create()
    {
        var prefab = raldano.Util.loadPrefabToUIRoot(PREFAB_NAME);
        return prefab.GetComponent<BrainDocResult>();
    }

	void Start () {
        SystemMenuCtrl.create(transform, null, null, returnToTop);

        var record = bundle.get<ITrRecord>(BundleParams.Params.RECORD);
        if(record != null){
            // The order matters: load reads the stored record, applyTempRecord merges the pending
            // data into it, and save writes the result back. Without the flag the record is left
            // untouched.
            bool apply_temp_rc = bundle.get<bool>(BundleParams.Params.APPLY_TEMP_RECORD, false);
            if(apply_temp_rc)
            {
                record.load();
                record.applyTempRecord();
                record.save();
            }
        }

        var title = bundle.get<string>(BundleParams.Params.TITLE, string.Empty);
        // An empty or missing title keeps the text already on txtTitle.
        if(!string.IsNullOrEmpty(title)){
            txtTitle.text = title;
        }

        // A missing tab falls back to TOTAL; if no child tab has that ID, nothing is selected and
        // no content opens.
        var tab = bundle.get<Tab>(BundleParams.Params.TAB, Tab.TOTAL);
        selectTab(tab);
    }

    void returnToTop()
    {
        // The calling object is destroyed first; then a running sequence advances, or else this
        // screen destroys itself.
        var callFrom = bundle.get<GameObject>(BundleParams.Params.CALL_FROM);
        if(callFrom) Destroy(callFrom);

        if(sequence != null){
            moveNextSequence();
        }
        else{
            Destroy(this.gameObject);
        }
    }

    public void selectTab(Tab tab)
    {
        var tabs = GetComponentsInChildren<TrRecordTab>();
        foreach(var t in tabs)
        {
            if(t.tabID == tab)
            {
                t.selectThis();
                break;
            }
        }
    }

    public void moveNextRecord()
    {
        var rc = resultFragment.GetComponentInChildren<TrRecordContentView>();
        rc.moveNextRecord();
    }

    public void movePrevRecord()
    {
        var rc = resultFragment.GetComponentInChildren<TrRecordContentView>();
        rc.movePrevRecord();
    }
}
