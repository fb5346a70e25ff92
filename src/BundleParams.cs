/*
 * A keyed bag of values handed to a sequence. put stores any value under a Params key, and storing
 * again under the same key replaces the earlier value. get returns the stored value cast back to
 * the type asked for, or the given default when the key is absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class BundleParams
{
    private Dictionary<BundleParams.Params, object> param_dic;

    public BundleParams()
    {
        param_dic = new Dictionary<BundleParams.Params, object>();
    }

    public void put<T>(BundleParams.Params key, T value)
    {
        // In debug builds each put is logged as "KEY => value".
        if (Defines.Build.DEBUG_MODE)
        {
            Debug.Log(key + " => " + value);
        }
        if (param_dic.ContainsKey(key))
        {
            param_dic[key] = value;
        }
        else
        {
            param_dic.Add(key, value);
        }
    }

    /// <summary>
    /// The cast unboxes rather than converts, so the type asked for must match the type stored: an
    /// int put cannot be read as float, and doing so throws InvalidCastException.
    /// </summary>
    public T get<T>(BundleParams.Params key, T defaultValue = default(T))
    {
        if (param_dic.ContainsKey(key))
        {
            return (T)param_dic[key];
        }
        return defaultValue;
    }

    public enum Params
    {
        DEFAULT,
        START_MSG,
        END_MSG,
        ENABLE_GUIDE,
        CANCEL_MSG,
        CANCEL_TO,
        RECORD,
        FRAGMENT,
        COUNT,
        LV,
        SPEED,
        LOOP,
        PLAY_TYPE,
        DATA_FILE,
        DATA,
        PRONUNCIATION_MODE,
        FAVORITE_LIST,
        START_FROM,
        CALL_FROM,
        RESULT_TEXT,
        GUIDE_TEXT,
        CONTINUE,
        ENABLE_RETRY,
        PATTERN_ID,
        BRAIN_DOC_MODE,
        RANKUP_TEST,
        REPEAT_TEST_MODE,
        MUTE_BGM,
        HIDE_RESULT_UI,
        ASK_OTHER_TEST,
        ADV_MODE,
        ADV2_MODE,
        TODAY_MODE,
        LONG_VER,
        SVR_REPORT_TYPE,
        CHECK_CLEAR,
        APPLY_RECORD_NOW,
        APPLY_TEMP_RECORD,
        TITLE,
        TAB,
    }
}
