/*
 * Drives a download progress dialog. The bar's width is redrawn every frame from the public
 * progress field, so callers only assign a value from 0 to 1, and the label shows the current and
 * total file counts. popup() dims the screen and loads the prefab; close() lifts the dimming and
 * destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using engcard;

public class ProgressPopup : MonoBehaviour
{
    public Text message;
    public Image img_progress;
    public float progress = 0.0f;
    RectTransform rect_progress;
    float full_width;

    // Use this for initialization
    void Start()
    {
        rect_progress = img_progress.GetComponent<RectTransform>();
        full_width = rect_progress.sizeDelta.x;
    }

    // Update is called once per frame
    void Update()
    {
        // The width scales from the width cached at Start: 400 at progress 0.25 gives 100.
        rect_progress.sizeDelta = new Vector2(full_width * progress, rect_progress.sizeDelta.y);
    }

    public void updateProgress(int total, int current, string msg_format = null)
    {
        if (string.IsNullOrEmpty(msg_format))
        {
            message.text = StringsRes.format("FMT_DOWN_PROGRESS", current, total);
        }
        else
        {
            message.text = string.Format(msg_format, current, total);
        }
    }

    public void close()
    {
        raldano.Util.fadein();
        Destroy(gameObject);
    }

    public static ProgressPopup popup()
    {
        raldano.Util.fadeout(100);
        var go = raldano.Util.loadPrefabToUIRoot("DownloadPopup", Vector2.zero, true);
        return go.GetComponent<ProgressPopup>();
    }
}
