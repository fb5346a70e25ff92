/*
 * Lets a caller destroy the GameObject this component sits on.
 */
using UnityEngine;


public class DestroyThis : MonoBehaviour
{
    public void excute()
    {
        Destroy(gameObject);
    }
}
