/*
 * Sets an Image's fill amount to drive a progress gauge.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GaugeFill : MonoBehaviour {
    public Image imgFill;

    public void setFill(float amount)
    {
        imgFill.fillAmount = amount;
    }
}
