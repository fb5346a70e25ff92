/*
 * Deactivates this object on a left mouse press that hits no 2D collider at the pointer's world
 * position; any collider, not only its own, keeps it shown.
 */
using UnityEngine;

public class HideWhenTouchOut : MonoBehaviour
{
    void Start()
    {
    }
	

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);// 클릭한 부분의 좌표 얻기.
            Collider2D col2d = Physics2D.OverlapPoint(pos);
            if (!col2d)
            {
                gameObject.SetActive(false);
            }

        }
    }
}
