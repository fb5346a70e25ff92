/*
 * Drives the login screen: it adapts the form for trial builds, checks input, turns full-width
 * password characters into ASCII and sends a regular or trial login to the game server. onResponse
 * handles the asynchronous reply. It saves the credentials and loads user data, and if the account
 * is valid, and unexpired for regular builds, it runs the download check and then replaces this
 * screen with the main menu. Every other outcome ends in a message popup, and Enter steps from the
 * ID field to the password field and then submits.
 */
using UnityEngine;
using UnityEngine.Events;
using raldano;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoginCtrl : MonoBehaviour {
    const string PREFAB_NAME = "Login";

    public LoginInputForm formLogin;

    EventSystem system;

    public static LoginCtrl create()
    {
        var prefab = Util.loadPrefabToUIRoot(PREFAB_NAME);
        return prefab.GetComponent<LoginCtrl>();
    }

    void Awake ()
    {
        // Trial builds log in with a password only, so the ID field and the help link's text and
        // underline are hidden and the password field is moved to vertical position 0.
        if(Defines.Build.APP_INFO.isTrial()){
            formLogin.inputID.gameObject.SetActive(false);

            Text txtHelp = formLogin.btnLoginHelp.transform.Find("Text").GetComponent<Text>();
            txtHelp.text = "";

            Transform underline = txtHelp.transform.Find("underline");
            underline.gameObject.SetActive(false);

            RectTransform rc = formLogin.inputPass.GetComponent<RectTransform>();
            rc.anchoredPosition = new Vector2(rc.anchoredPosition.x, 0);
        }

        system = EventSystem.current;
        system.firstSelectedGameObject = formLogin.inputID.gameObject;
        formLogin.gameObject.SetActive(true);
    }

    public void register(Button btn)
    {
        if(btn) btn.interactable= false;
        if(Application.platform == RuntimePlatform.IPhonePlayer){
            RegisterWebView.create();
        }
        else{
            Application.OpenURL(Defines.REGISTER_URL);
        }
        if(btn) btn.interactable= true;
    }

    public void findIdPass(Button btn)
    {
        if(btn) btn.interactable = false;
        Application.OpenURL(Defines.FIND_PASS_URL);
        if(btn) btn.interactable = true;
    }

    public void login(Button btn)
    {
        if(btn) btn.interactable = false;
        // Trial logins check only the password; regular logins check both ID and password in
        // excuteLogin.
        if (Defines.Build.APP_INFO.isTrial())
        {
            string password = formLogin.inputPass.text;
            password = convertPassword(password);
            if(string.IsNullOrEmpty(password))
            {
                MessagePopup.popup(StringsRes.get("ERR_EMPTY_PASS"), null);
            }
            else
            {
                loginAsTrialUser(password);
            }
        }
        else
        {
            excuteLogin(formLogin);
        }
        if(btn) btn.interactable = true;
    }

    public void quit(Button btn)
    {
        if(btn) btn.interactable = false;
        AppEvent.quitApp();
        if(btn) btn.interactable = true;
    }

    private string convertPassword(string original)
    {
        string converted = string.Empty;

        // Full-width digits and Latin letters are shifted to ASCII by subtracting the fixed
        // code-point gap 0xFEE0; any other character keeps a gap of 0 and is copied unchanged. For
        // example, 'ａ', 'Ｂ', '１' becomes "aB1".
        foreach(var c in original)
        {
            int ch_gap = 0;
            if(c >= '０' && c <= '９') ch_gap = '０' - '0';
            else if(c >= 'Ａ' && c <= 'Ｚ') ch_gap = 'Ａ' - 'A';
            else if(c >= 'ａ' && c <= 'ｚ') ch_gap = 'ａ' - 'a';

            converted += (char)(c - ch_gap);
        }
        return converted;
    }

    void excuteLogin(LoginInputForm form)
    {
        string id = form.inputID.text;
        string pass = form.inputPass.text;

        if(Defines.Build.DEBUG_MODE)
        {
            Debug.Log("input id: " + id);
        }

        pass = convertPassword(pass);

        // Checking stops at the first empty field, so an empty ID is reported even when the
        // password is also empty.
        if(string.IsNullOrEmpty(id)){
            MessagePopup.popup(StringsRes.get("ERR_EMPTY_ID"), null);
            return;
        }
        if(string.IsNullOrEmpty(pass)){
            MessagePopup.popup(StringsRes.get("ERR_EMPTY_PASS"), null);
            return;
        }

        var dlg = WaitDlg.popup();

        GameServerApi.getInstance().login(id, pass, (www)=>{
            onResponse(id, pass, www, dlg);
        });
    }

    void onResponse(string id, string pass, WWW www, WaitDlg dlg)
    {
        // A failure while hiding the wait dialog is only logged, so the response is still handled.
        try{
            dlg.hide();
        }
        catch(System.Exception e){
            Debug.Log(e);
        }
        GameServerApi.Result result = new GameServerApi.Result(www);

        string msg = result.message;

        if(result.is_success){
            // The trial path passes a null ID, so the saved ID is left as it was.
            if(id != null) Settings.instance.saved_id = id;
            if(pass != null) Settings.instance.saved_pass = pass;
            
            var result_node = result.jsonNode["result"];
            // A successful request still needs a result of 1 to count as a valid account.
            // Otherwise the message reports a wrong password in trial builds or an unregistered
            // user in regular ones.
            if(result_node != null && result_node.AsInt == 1){
                if(Settings.instance.is_first_run){
                    Settings.instance.is_first_run = false;
                }

                UserData.instance.loadFromJson(result.jsonNode);

                if(Defines.Build.APP_INFO.isTrial()){
                    UserData.instance.asTrialUser(Settings.instance.trial_data);
                    Settings.instance.save();
                }

                // Only regular accounts are checked for expiry; reaching checkDLC returns before
                // the popup below.
                if(!Defines.Build.APP_INFO.isTrial() && UserData.instance.isExpiredUser()){
                    msg = StringsRes.get("NET_ERR_EXPIRY_DATE");
                }
                else{
                    checkDLC();
                    return;
                }
            }
            else{
                if(Defines.Build.APP_INFO.isTrial()){
                    msg = StringsRes.get("ERR_PASS");
                }
                else{
                    msg = StringsRes.get("NET_ERR_NOREGISTER");
                }
            }
        }

        // Falls back to a generic network error when neither the server nor the branches above
        // supplied text.
        if(string.IsNullOrEmpty(msg)){
            msg = StringsRes.get("ERR_NET");
        }

        MessagePopup.popup(msg);
    }

    void openTopMenu()
    {
        Util.loadPrefabToUIRoot("MainFragment");
        Destroy(this.gameObject);
    }

    public void checkDLC()
    {
        Util.fadeout(100);
        // The screen stays faded out while the download check runs, and the callback fades
        // everything back in before opening the main menu.
        DownloadManager.instance.showCheckDlcPopup(-1, true, false,
            ()=>{
                Util.fadein_all();
                openTopMenu();
            });
    }

    void loginAsTrialUser(string password)
    {
        var dlg = WaitDlg.popup();

        GameServerApi.getInstance().loginAsTrial(password, (www)=>{
            onResponse(null, password, www, dlg);
        });
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Return))
        {
            // Enter acts only when a Selectable has focus. From the ID field it moves focus to the
            // password field; from the password field it clears focus and logs in with a null
            // button, so no button state changes.
            if(system.currentSelectedGameObject != null && system.currentSelectedGameObject.GetComponent<Selectable>() != null)
            {
                if(system.currentSelectedGameObject == formLogin.inputID.gameObject)
                {
                    system.SetSelectedGameObject(formLogin.inputPass.gameObject);
                }
                else if(system.currentSelectedGameObject == formLogin.inputPass.gameObject)
                {
                    system.SetSelectedGameObject(null);
                    login(null);
                }
            }
        }
    }
}
