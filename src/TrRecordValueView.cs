/*
 * Displays one record value by viewType: as plain text, as a number sprite with a star fill, or as
 * a gauge bar with a caption. TrRecordContentView sets text and value before calling refresh.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TrRecordValueView : MonoBehaviour{
    public enum ViewType
    {
        TEXT,
        STAR,
        BAR
    }

    public ViewType viewType;

    public string text;

    public float value = 0f;

    Text txtValue;
    GaugeBar gauge;

    public Image imgValue;
    public Image imgStar;

    Text getTextView()
    {
        if(!txtValue){
            txtValue = GetComponent<Text>();
        }
        return txtValue;
    }

    GaugeBar getGauge()
    {
        if(!gauge){
            // The gauge is looked up among the parent's children and cached, so the first GaugeBar
            // found there is the one used.
            gauge = transform.parent.GetComponentInChildren<GaugeBar>();
        }
        return gauge;
    }

    public void refresh()
    {
        App.clearUnused();

        switch(viewType){
            case ViewType.BAR:
            {
                var gb = getGauge();
                gb.amount = value;
                gb.refresh();

                getTextView().text = text;
            }
            break;
            case ViewType.STAR:
            {
                // The sprite is chosen by name, so text "A" loads "number_a", and value sets the
                // star's fill.
                imgValue.sprite = Resources.Load<Sprite>("number_" + text.ToLower());
                imgStar.fillAmount = value;

                getTextView().text = string.Empty;
            }
            break;
            default:
            {
                getTextView().text = text;
            }
            break;
        }
    }
}
