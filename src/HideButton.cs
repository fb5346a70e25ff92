/*
 * Deactivates the target button's GameObject when excute is invoked.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideButton : MonoBehaviour {

    public Button target;

    public void excute()
    {
        target.gameObject.SetActive(false);
    }
}
