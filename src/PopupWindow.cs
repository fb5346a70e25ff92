/*
 * Opens a window by tweening its scale up from zero in Start; hide tweens it back to zero and
 * destroys the object once the tween completes. The tween component is added on the first show, so
 * hide relies on show having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupWindow : MonoBehaviour
{
    public bool setPositionToLocalZero = true;
    public bool enableStartTween = true;


    TweenScale tweenS;



    // Use this for initialization
    void Start()
    {
        show();
    }

    void addTween()
    {
        tweenS = gameObject.AddComponent<TweenScale>();
        tweenS.onTweenComplete = new UnityEngine.Events.UnityEvent();
        tweenS.time = 0.1f;
    }


    public void show()
    {
        if (setPositionToLocalZero)
        {
            transform.localPosition = Vector3.zero;
        }

        if (!tweenS)
        {
            addTween();
        }


        // With the start tween off, both ends are one and the scale is applied at once.
        if (enableStartTween)
        {
            tweenS.scaleFrom = Vector3.zero;
            tweenS.scaleTo = Vector3.one;
            tweenS.startTween();
        }
        else
        {
            tweenS.scaleFrom = Vector3.one;
            tweenS.scaleTo = Vector3.one;
            transform.localScale = Vector3.one;
        }
    }

	public void hide()
	{
		tweenS.scaleFrom = Vector3.one;
		tweenS.scaleTo = Vector3.zero;
        tweenS.onTweenComplete.AddListener(() => { Destroy(gameObject); });
		tweenS.startTween();

        // Runs right away, not when the closing tween finishes.
        raldano.Util.fadein();
    }


}
