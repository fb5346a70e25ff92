/*
 * Shows a modal message dialog from a UI prefab, configured through a builder that collects the
 * message, button labels and click actions. popup() dims the screen, places the prefab under the
 * UI root and passes the collected values to setPopup. setPopup relabels and wires the buttons,
 * picks the one-button or two-button layout and enlarges the font for short messages. The
 * PopupWindow component shows the window at Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using engcard;

public class MessagePopup : MonoBehaviour
{
    #region Builder

    /// <summary>
    /// Every setter returns the builder so calls chain. A field left unset stays null, which keeps
    /// the prefab's own label or adds no click action.
    /// </summary>
    public class Builder
    {
        private string message;
        private string ok_text;
        private string cancel_text;
        private Action onOk;
        private Action onCancel;

        public Builder()
        {
            ok_text = null;
            cancel_text = null;
            onOk = null;
            onCancel = null;
        }

        public Builder setMessage(string message)
        {
            this.message = message;
            return this;
        }

        public Builder setOkButton(string text, Action onClick = null)
        {
            this.ok_text = text;
            this.onOk = onClick;
            return this;
        }
        /// <summary>
        /// Clears any label set earlier so the prefab's default text stays.
        /// </summary>
        public Builder setOkButton(Action onClick)
        {
            this.ok_text = null;
            this.onOk = onClick;
            return this;
        }

        public Builder setCancelButton(string text, Action onClick = null)
        {
            this.cancel_text = text;
            this.onCancel = onClick;
            return this;
        }
        public Builder setCancelButton(Action onClick)
        {
            this.cancel_text = null;
            this.onCancel = onClick;
            return this;
        }

        public MessagePopup popup()
        {
            raldano.Util.fadeout(100);
            var go = raldano.Util.loadPrefabToUIRoot("MessagePopup", Vector2.zero, true);
            var script = go.GetComponent<MessagePopup>();

            script.setPopup(message, ok_text, cancel_text, onOk, onCancel);

            return script;
        }
    }
    #endregion

    #region variable

    public Button btnOk1;
    public Button btnOk2;
    public Button btnCancel;
    public Text txtMessage;

    #endregion

    #region public method

    /// <summary>
    /// One-button shortcut: with no cancel text or action, group1 is shown.
    /// </summary>
    public static MessagePopup popup(string message, Action onOk = null)
    {
        return new Builder()
        .setMessage(message)
        .setOkButton(onOk)
        .popup();
    }

    #endregion

    #region private method

    void Start()
    {
        GetComponent<PopupWindow>().show();
    }

    /// <summary>
    /// Labels replace the prefab's text only when non-empty, but the layout choice tests for null.
    /// A cancel text of "" therefore keeps the default label yet still selects group2. Both OK
    /// buttons get the same label and action.
    /// </summary>
    public void setPopup(string message, string okText, string cancelText, Action onOk, Action onCancel = null)
    {
        if (! string.IsNullOrEmpty(okText))
        {
            if (btnOk1)
            {
                btnOk1.GetComponentInChildren<Text>().text = okText;
            }
            if (btnOk2)
            {
                btnOk2.GetComponentInChildren<Text>().text = okText;
            }
        }
        if (! string.IsNullOrEmpty(cancelText))
        {
            btnCancel.GetComponentInChildren<Text>().text = cancelText;
        }
        if (onOk != null)
        {
            if (btnOk1)
            {
                btnOk1.onClick.AddListener(() =>
                {
                    onOk();
                });
            }
            if (btnOk2)
            {
                btnOk2.onClick.AddListener(() =>
                {
                    onOk();
                });
            }
        }
        if (onCancel != null && btnCancel)
        {
            btnCancel.onClick.AddListener(() =>
            {
                onCancel();
            });
        }
        var group1 = transform.Find("group1");
        if (group1)
        {
            group1.gameObject.SetActive(cancelText == null && onCancel == null);
        }
        var group2 = transform.Find("group2");
        if (group2)
        {
            group2.gameObject.SetActive(cancelText != null || onCancel != null);
        }
        if (! string.IsNullOrEmpty(message))
        {
            txtMessage.text = message;
            //改行の数を数えて、フォントサイズを上げる
            var splitmessage = message.Split(new char[]{'\n'});
            // The split counts lines, not newlines. One newline gives 2 parts, and a 40-point font
            // becomes 60. Three newlines give 4 parts, and under 100 characters 40 becomes 50.
            // Longer text keeps its size. The cast truncates, so 15 × 1.25 gives 18.
            if (splitmessage.Length <= 2)
            {
                txtMessage.fontSize = (int)(txtMessage.fontSize * 1.5f);
            }
            else if (splitmessage.Length <= 4 && message.Length < 100) //multi-byte charがいるので5行以上-は除外
            {
                txtMessage.fontSize = (int)(txtMessage.fontSize * 1.25f);
            }
        }
    }

    #endregion
}
