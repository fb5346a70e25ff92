/*
 * Prefills the login fields from saved settings; the saved password is filled only after the first
 * run, or always in the editor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoginInputForm : MonoBehaviour {
    public InputField inputID;
    public InputField inputPass;

    public Button btnLoginHelp;

    void Start ()
    {
        inputID.text = Settings.instance.saved_id;
        if(!Settings.instance.is_first_run || UnityEngine.Application.isEditor){
            inputPass.text = Settings.instance.saved_pass;
        }
    }

}
