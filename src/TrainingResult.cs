/*
 * Shows the end-of-training screen: the score as correct over total and one of three message
 * panels, for a rank-up, a clear or a failure. Callers create it and set the public fields and
 * callbacks, and Start fills the view. onHomeBtn and onRetryBtn run their callbacks and destroy
 * the screen. ResultMessageView holds each panel's message text.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ResultMessageView : MonoBehaviour{
    public Text txtMessage;

	void Start () {
	}
}

public class TrainingResult : TrainingCtrlBase {

    public const string PREFAB_NAME = "TrainingResult";

    public Text txtCorrectCount;

    public ResultMessageView onClearResult;
    public ResultMessageView onFailedResult;
    public ResultMessageView onRankUpResult;

    public int totalCount = 10;

    public int correctCount = 0;

    public int level = 0;

    public bool isClear = false;
    public bool isLevelUp = false;

    public bool isRankUp = false;

    public bool isTodayTr = false;

    public System.Action onHomeClick;
    public System.Action onRetryClick;

    public static TrainingResult create()
    {
        var obj = raldano.Util.loadPrefabToUIRoot(PREFAB_NAME);
        return obj.GetComponent<TrainingResult>();
    }

    // Use this for initialization
    void Start () {
        refresh();
    }

    public void refresh()
    {
        // For example, 7 correct out of 10 shows "7/10".
        txtCorrectCount.text = string.Format("{0}/{1}", correctCount, totalCount);

        // Exactly one panel is active when isClear is true; when it is false, only the failure
        // panel shows.
        onClearResult.gameObject.SetActive(!isRankUp && isClear);
        onFailedResult.gameObject.SetActive(!isClear);
        onRankUpResult.gameObject.SetActive(isRankUp && isClear);

        // For the message, rank-up takes precedence over clear.
        if(isRankUp){
            showRankUpResult(onRankUpResult);
        }
        else if(isClear){
            showClearResult(onClearResult);
        }
        else{
            showFailedResult(onFailedResult);
        }
    }
        
    public override void release ()
    {
        Destroy(this.gameObject);
    }

    public void onHomeBtn(Button btn)
    {
        if(btn) btn.interactable = false;
        if(onHomeClick != null) onHomeClick();
        release();
    }

    public void onRetryBtn(Button btn)
    {
        if(btn) btn.interactable = false;
        // Unlike onHomeBtn, this releases the screen before the retry callback runs.
        release();
        if(onRetryClick != null) onRetryClick();
    }

    void showRankUpResult(ResultMessageView resultView)
    {
        var rank_name = UserData.instance.getUserRankName();
        string message = string.Empty;
        var new_skill_name = getNewSkillName();
        // The first line names a newly unlocked skill only when this run levelled up and a skill
        // name exists; otherwise it is a general congratulation.
        if(isLevelUp && !string.IsNullOrEmpty(new_skill_name)){
            message = StringsRes.format("FMT_NEW_SKILL", new_skill_name) + "\n";
        }
        else{
            message = StringsRes.get("TXT_RESULT_CONG") + "\n";
        }

        message += StringsRes.format("RESULT_MSG_RANKUP1", rank_name) + "\n";
        message += StringsRes.format("RESULT_MSG_RANKUP3", UserData.instance.level);

        resultView.txtMessage.text = message;
    }

    void showClearResult(ResultMessageView resultView)
    {
        string message = string.Empty;
        // Today's training gets a single congratulation line with no level or rank information.
        if(isTodayTr)
        {
            message = StringsRes.get("TXT_RESULT_CONG2");
        }
        else
        {
            var new_skill_name = getNewSkillName();
            if(isLevelUp && !string.IsNullOrEmpty(new_skill_name)){
                message = StringsRes.format("FMT_NEW_SKILL", new_skill_name) + "\n";
            }
            else{
                message = StringsRes.get("TXT_RESULT_CONG") + "\n";
            }

            // For level 3, the next level 4 is at most 5, so the level message is shown. For level
            // 7, the next level 8 gives that message only if the current rank contains level 8;
            // otherwise the next rank's name is shown.
            int i_nextLevel = level + 1;
            if(i_nextLevel <= 5 || UserData.instance.containLvInCurrRank(i_nextLevel)){
                message += StringsRes.format("RESULT_MSG_CLEAR1", UserData.instance.level);
            } else{
                var next_rank_name = UserData.instance.getUserRankName(UserData.instance.getNextRank());
                message += StringsRes.format("RESULT_MSG_CLEAR2", next_rank_name);
            }
        }

        resultView.txtMessage.text = message;
    }

    void showFailedResult(ResultMessageView resultView)
    {
    }
        
    string getNewSkillName()
    {
        // Loads a fresh CharacterSound on each call and returns its skill name.
        var charSound = new CharacterSound();
        charSound.load();
        return charSound.getSkillName();
    }

}
