/*
 * Opens a full-margin web view on the registration page and destroys its own object as soon as the
 * page calls back through JavaScript.
 */
using UnityEngine;

[RequireComponent (typeof(WebViewObject))]
public class RegisterWebView : MonoBehaviour
{
	WebViewObject webView;

	void Awake(){
        webView = GetComponent<WebViewObject>();
	}

	void Start(){
        if (webView == null || !webView) {
            webView = GetComponent<WebViewObject>();
        }
        init();
	}

	public static RegisterWebView create(){
		GameObject obj = raldano.Util.loadPrefabToUIRoot("RegisterWebView", true);
		return obj.GetComponent<RegisterWebView>();
	}

	private void init(){
		webView.Init ((string action) => {
			callFromJS(action);
		});
        var url = Defines.REGISTER_URL + "?actfrom=unity";
        webView.LoadURL (url);
		webView.SetMargins (0, 0, 0, 0);
		webView.SetVisibility (true);
	}

	private void callFromJS(string action){
		// The action text is ignored, so any message from the page closes the view.
		Destroy(this.gameObject);
	}
}
