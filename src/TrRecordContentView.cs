/*
 * Shows one row of a training record at a time. The record is taken from the user's data for the
 * configured tab and loaded on the first refresh, unless loadRecord supplied one. movePrevRecord
 * and moveNextRecord page through its rows, filling the date text and each TrRecordValueView.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TrRecordContentView : MonoBehaviour {

    public BrainDocResult.Tab tab;

    public TrRecordValueView[] rows;

    public Text txtDate;

    ITrRecord record;

    int i_record = 0;

    void initRecord(){
        switch(tab){
        case BrainDocResult.Tab.BRAIN:
            record = UserData.instance.trRecords.brainDoc_record;
            break;
        case BrainDocResult.Tab.TODAY:
            record = UserData.instance.trRecords.todayTr_record;
            break;
        case BrainDocResult.Tab.ENGLISH:
            record = UserData.instance.trRecords.englishTr_record;
            break;
        case BrainDocResult.Tab.SPEED_3:
            record = UserData.instance.trRecords.speed_3min_record;
            break;
        case BrainDocResult.Tab.SPEED_5:
            record = UserData.instance.trRecords.speed_5min_record;
            break;                     
        case BrainDocResult.Tab.TOTAL:
        default:
            record = UserData.instance.trRecords.user_record;
            break;
        }

        if(record != null){
            record.load();
        }
    }

    public void loadRecord(ITrRecord record)
    {
        // Replaces the record without loading it or resetting the current row index.
        this.record = record;
    }

    public ITrRecord getRecord()
    {
        return record;
    }

    public void movePrevRecord()
    {
        if(record == null) return;

        if(i_record > 0){
            i_record--;
            var data = record.getRecordRow(i_record);
            updateData(data);
        }
    }

    public void moveNextRecord()
    {
        if(record == null) return;

        // Paging stays within 0 to count minus 1. With 3 rows, moving next from index 2 does
        // nothing, and so does moving previous from 0.
        if(i_record < record.getRecordItemCount()-1){
            i_record++;
            var data = record.getRecordRow(i_record);
            updateData(data);
        }
    }

    void updateData(TrainingResultRow data)
    {
        if(txtDate){
            // The total tab shows no date, so the shared date text is cleared.
            if(tab == BrainDocResult.Tab.TOTAL){
                txtDate.text = string.Empty;
            }
            else{
                txtDate.text = StringsRes.format("FMT_YYYYMMDD", data.date.Year, data.date.Month, data.date.Day);
            }
        }

        int i=0;
        foreach(var v in rows)
        {
            v.text = data.cols[i];
            // A row with no matching value keeps the value it already had; only its text is
            // replaced.
            if(i < data.values.Count) v.value = data.values[i];

            i++;

            v.refresh();
        }
    }

    public void refresh()
    {
        // A record given by loadRecord is kept; otherwise one is picked by tab and loaded here on
        // first use.
        if(record == null) initRecord();

        if(record != null && i_record < record.getRecordItemCount()){
            var data = record.getRecordRow(i_record);
            updateData(data);
        }
        else if(txtDate)
        {
            txtDate.text = string.Empty;
        }
    }
}
