/*
 * Downloads every numbered image and sound zip pack in rank order inside a popup and drives two
 * progress bars. startDownload resets the bars and, if an earlier run stopped partway, offers to
 * resume after the last finished rank or to restart at rank 1. Either way downloadProcess runs as
 * a coroutine on this component. Each rank's number is saved to Settings only after it succeeds,
 * and that saved number is what the resume check reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;
using raldano;

public class DownloadAllCtrl : MonoBehaviour
{
  public RectTransform progressCurrent_fill;
  public RectTransform progressCurrent_empty;
  public RectTransform progressTotal_fill;
  public RectTransform progressTotal_empty;
  public Text textCurrent;
  public Text textTotal;

  private PopupWindow popupWin;

  /// <summary>
  /// Number of 50-phrase packs, rounded up: 1234 phrases give 24 full packs plus a remainder of 34,
  /// so 25.
  /// </summary>
  private int MAX_DLC_NUM {
    get {
        int full_packs = Defines.Build.APP_INFO.getMaxPhraseCount() / 50;
        int mod = Defines.Build.APP_INFO.getMaxPhraseCount() % 50;
        return full_packs + (mod > 0 ? 1 : 0);
    }
  }

  public static DownloadAllCtrl create(){
    GameObject obj = Util.loadPrefabToUIRoot("DownloadAllPopup", true);
    return obj.GetComponent<DownloadAllCtrl>();
  }

  public void startDownload(){
    popupWin = GetComponent<PopupWindow>();
    progressCurrent_fill.sizeDelta = new Vector2(0, progressCurrent_fill.sizeDelta.y);
    progressTotal_fill.sizeDelta   = new Vector2(0, progressTotal_fill.sizeDelta.y);
    textCurrent.text = string.Empty;
    textTotal.text   = string.Empty;

    int last_down = Settings.instance.last_down_in_alldownload;
    // A value of 0 means no earlier progress, and a value equal to MAX_DLC_NUM means every pack
    // finished; both start at rank 1 without asking.
    if(last_down > 0 && last_down < MAX_DLC_NUM){
        new MessagePopup.Builder().
            setMessage(StringsRes.format("FMT_CHK_CONTINUE_LAST_DOWN", last_down, last_down + 1)).
            setOkButton(() => {
                popupWin.show();
                StartCoroutine(downloadProcess(last_down + 1));
            }).
            setCancelButton("最初から", () => {
                popupWin.show();
                StartCoroutine(downloadProcess(1));
            }).
            popup();
    }else{
        popupWin.show();
        StartCoroutine(downloadProcess(1));
    }
  }

  private IEnumerator downloadProcess(int begin = 1){
    yield return null;

    var progress_tot_full_width  = progressTotal_empty.sizeDelta.x;
    var progress_curr_full_width = progressCurrent_empty.sizeDelta.x;
    string prefix = Defines.Build.APP_INFO.getDataZipPrefix();
    int end = MAX_DLC_NUM;
    bool is_error = false;
    for(int i_rank = begin ; i_rank <= end ; i_rank++){
        // The total bar shows ranks already finished, e.g. entering rank 3 of 25 fills 2/25 = 8%
        // of the width.
        float total_progress = (float)(i_rank - 1)/end;
        progressTotal_fill.sizeDelta = new Vector2(progress_tot_full_width * total_progress, progressTotal_fill.sizeDelta.y);
        textTotal.text = string.Format("全体：{0}/{1}",i_rank, end);
        textCurrent.text = string.Format("ランク{0}のデータをダウンロード中...", i_rank);
        // The rank is zero-padded to three digits, so rank 7 becomes img007.zip after the prefix;
        // standalone builds fetch the _ogg sound packs instead.
        string img_name = string.Format(prefix + "img{0:000}.zip", i_rank);
        string snd_name;
        if (Defines.Environment.is_standalone)
        {
          snd_name = string.Format(prefix + "snd{0:000}_ogg.zip", i_rank);
        }
        else
        {
          snd_name = string.Format(prefix + "snd{0:000}.zip", i_rank);
        }
        ContentInfo downTarget = new ContentInfo();
        downTarget.is_basic_data = false;
        downTarget.img_zip = "eng_image/" + img_name;
        downTarget.sound_zip = "eng_sound/" + snd_name;
        downTarget.grade = i_rank;
        is_error = false;
        // The nested coroutine is started on this component and yielded, so each rank finishes
        // before the next begins and StopAllCoroutines halts it too.
        yield return StartCoroutine(DownloadManager.instance.download_content_set(downTarget, true, (int i) => {
            
        }, (int i, float p) => {
            // Per-file progress is split into halves: a first argument of 1 maps p into 0–0.5 and
            // anything higher into 0.5–1, e.g. i=2 with p=0.4 gives 0.7.
            p /= 2; if(i > 1) p += 0.5f;
            float pw = progress_curr_full_width * p;
            progressCurrent_fill.sizeDelta = new Vector2(pw, progressCurrent_fill.sizeDelta.y);
        }, (int i) => {
        }, () => {
            is_error = true;
        }));
        // Breaking before the save keeps the failed rank out of Settings, so a resume retries it.
        if(is_error)break;
        Settings.instance.last_down_in_alldownload = i_rank;
        Settings.instance.save();
    }
    if(is_error){
        MessagePopup.popup("一部のダウンロードが失敗しました", popupWin.hide);
    }else{
        MessagePopup.popup("ダウンロードを完了しました", popupWin.hide);
    }
  }
  public void cancelDownload(Button btn){
    if (btn) btn.interactable = false;

    new MessagePopup.Builder().
        setMessage("ダウンロードを中止しますか？").
        setOkButton(() => {
            StopAllCoroutines();
            popupWin.hide();
        }).
        setCancelButton(() => {

        }).
        popup();

    if (btn) btn.interactable = true;
  }
}
