/*
 * Shows one row of the English pattern list and starts its training. setData fills the cells from
 * a group, then refresh shows the study count and whether this group was the last one played. The
 * pattern_opt_basic setting chooses between the basic and advanced record and last-played id.
 * selectThis stops guide speech and saves this group as last played. It then starts an
 * "InstallWords" TrainingSequence through a SequenceableLoader and pauses the BGM. When the loader
 * finishes or is cancelled, the BGM and the guide are resumed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EngPatternListItem : MonoBehaviour
{
    public Image imgCheck;
    /// <summary>
    /// cells needs at least four entries: id, Japanese summary, English summary, then the study
    /// count.
    /// </summary>
    public Text[] cells;
    public EnglishPatternData.Group pattern;

    public void setData(EnglishPatternData.Group group)
    {
        pattern = group;
        cells[0].text = group.group_id.ToString();
        cells[1].text = group.summary_jp;
        cells[2].text = group.summary_eng;
        refresh();
    }

    public void refresh()
    {
        // The count is the number of record rows whose "pattern" cell equals this group id.
        int count = Settings.instance.pattern_opt_basic
            ? UserData.instance.trRecords.pattern_record.getCount(pattern.group_id)
            : UserData.instance.trRecords.pattern_adv_record.getCount(pattern.group_id);
        int lastPlayedId = Settings.instance.pattern_opt_basic
            ? Settings.instance.last_played_engpattern_id_basic
            : Settings.instance.last_played_engpattern_id_adv;
        if (count >= 1)
        {
            cells[3].text = StringsRes.format("FMT_N_COUNT", count);
        }
        else
        {
            cells[3].text = StringsRes.get("TXT_NOT_STUDY");
        }
        // Only the row whose group equals the saved last-played id shows the check mark.
        imgCheck.gameObject.SetActive(pattern.group_id == lastPlayedId);
    }

    public void refreshAll()
    {
        // Refreshes every list row in the scene, so the check mark leaves the row chosen before.
        EngPatternListItem[] items = FindObjectsOfType<EngPatternListItem>();
        foreach (EngPatternListItem item in items)
        {
            item.refresh();
        }
    }

    public void selectThis(Button btn)
    {
        PlayGuideSpeech[] speeches = FindObjectsOfType<PlayGuideSpeech>();
        foreach (PlayGuideSpeech speech in speeches)
        {
            speech.stop();
        }
        if (Settings.instance.pattern_opt_basic)
        {
            Settings.instance.last_played_engpattern_id_basic = pattern.group_id;
        }
        else
        {
            Settings.instance.last_played_engpattern_id_adv = pattern.group_id;
        }
        imgCheck.gameObject.SetActive(true);
        btn.interactable = false;
        startEnglishPatternTraining();
        btn.interactable = true;
        refreshAll();
    }

    private void startEnglishPatternTraining()
    {
        // Trial users can start only groups with id 3 or below; any other group shows the trial
        // popup and nothing else starts.
        if (UserData.instance.is_trial && pattern.group_id > 3)
        {
            AppEvent.popupTrialUser();
            return;
        }

        SequenceableLoader loader = new SequenceableLoader();
        loader.clear();
        // Both endings resume the BGM that was paused once the sequence started; finishing also
        // refreshes the pattern list.
        loader.onCancled = resumeBgm;
        loader.onFinished = () =>
        {
            ShowPatternList patternList = FindObjectOfType<ShowPatternList>();
            if (patternList)
            {
                patternList.refresh_content();
            }
            resumeBgm();
        };

        // Each pattern item becomes a WordData with level 0, carrying its English and Japanese
        // text, both sound names and the image.
        List<WordData> words = new List<WordData>();
        foreach (EnglishPatternData.Item item in pattern.items)
        {
            WordData word = new WordData();
            word.word_en = item.eng;
            word.word_jp = item.jp;
            word.snd_en = item.snd_eng;
            word.snd_jp = item.snd_jp;
            word.level = 0;
            word.img_name = item.img;
            words.Add(word);
            if (Defines.Build.DEBUG_MODE)
            {
                Debug.Log("WordData::snd_en = " + word.snd_en);
                Debug.Log("WordData::snd_jp = " + word.snd_jp);
            }
        }

        BundleParams bundle = new BundleParams();
        // The sequence receives the same record that refresh counts from, so counts shown after
        // training come from it.
        bundle.put(BundleParams.Params.RECORD, Settings.instance.pattern_opt_basic
            ? UserData.instance.trRecords.pattern_record
            : UserData.instance.trRecords.pattern_adv_record);
        bundle.put(BundleParams.Params.DATA, words);
        bundle.put(BundleParams.Params.PATTERN_ID, pattern.group_id);
        // Playback type, speed and loop count come from the shared English test settings.
        bundle.put(BundleParams.Params.PLAY_TYPE, Settings.instance.eng_test_settings.play_type);
        bundle.put(BundleParams.Params.SPEED, Settings.instance.eng_test_settings.play_rate);
        bundle.put(BundleParams.Params.LOOP, Settings.instance.eng_test_settings.loop_count);
        loader.push(new TrainingSequence("InstallWords", bundle));
        loader.startSequence();
        AppEvent.pauseBGM();
    }

    private void resumeBgm()
    {
        // This runs both after cancellation and after a finished sequence.
        AppEvent.playBGM();
        // The guide is restarted through the controller only when guide sound is enabled in
        // settings.
        if (Settings.instance.isGuideSoundEnabled)
        {
            EngPatternsCtrl ctrl = FindObjectOfType<EngPatternsCtrl>();
            if (ctrl)
            {
                ctrl.guidePlayer.startGuide();
            }
        }
    }
}
