/*
 * Code-entry dialog loaded from a prefab. create stores the callback; submitting disables the
 * pressed button and passes the field's text to onOk when one is set.
 */
using UnityEngine;
using UnityEngine.Events;
using raldano;
using UnityEngine.UI;

public class InputCodeDlg : MonoBehaviour {

    public InputField inputCode;

    public System.Action<string> onOk;

    public static InputCodeDlg create(System.Action<string> onOk)
    {
        var prefab = Util.loadPrefabToUIRoot("InputCodeDlg");
        var dlg = prefab.GetComponent<InputCodeDlg>();
        dlg.onOk = onOk;
        return dlg;
    }

    public void onSubmitAction(Button btn)
    {
        btn.interactable = false;

        if(onOk != null) onOk(inputCode.text);
    }
}
