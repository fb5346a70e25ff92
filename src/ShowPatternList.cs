/*
 * Fills its own transform with one list item per pattern group loaded from EnglishPatternData, for
 * either the basic or the advanced set. refresh() takes that choice from Settings, and
 * refresh(bool) records the tab, clears the old items and builds new ones. refresh_content only
 * re-renders the items already there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using raldano;

public class ShowPatternList : MonoBehaviour
{
    public enum Tab { BASIC, ADVANCE }
    Tab curr_tab;

    EnglishPatternData patternList = new EnglishPatternData();

    public EnglishPatternData getPatterns()
    {
        return patternList;
    }

    public Tab getCurrentTab()
    {
        return curr_tab;
    }

    void Start()
    {
    }

    public void clear()
    {
        foreach (Transform child in this.transform)
        {
            // Destroy takes effect at the end of the frame, so right after clear() the old items
            // are still children and GetComponentsInChildren would find them along with new ones.
            Destroy(child.gameObject);
        }
    }

    public void refresh()
    {
        refresh(Settings.instance.pattern_opt_basic);
    }

    public void refresh_content()
    {
        EngPatternListItem[] items = GetComponentsInChildren<EngPatternListItem>();
        foreach (var item in items)
        {
            item.refresh();
        }

    }

    public int getPatternCount()
    {
        // Fixed counts per tab, not taken from the loaded groups.
        return curr_tab == Tab.BASIC ? 100 : 130;
    }

    public void refresh(bool is_basic)
    {
        curr_tab = is_basic ? Tab.BASIC : Tab.ADVANCE;

        clear();

        var groupList = patternList.loadAll(is_basic);
        foreach (var g in groupList)
        {
            if (Defines.Build.DEBUG_MODE)
            {
                Debug.Log("load pattern: " + g.summary_jp);
            }

            GameObject item_go = Util.loadPrefab("perttern_list_item", this.transform, true);
            EngPatternListItem item = item_go.GetComponent<EngPatternListItem>();
            item.setData(g);
        }

    }

}
