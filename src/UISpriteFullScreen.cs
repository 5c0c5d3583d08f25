/*
 * Sizes the attached UIWidget once at Start to cover the screen. It maps the top-left screen
 * corner into the parent's local space, doubles its x and y offsets, and adds 4 units of margin.
 */
using UnityEngine;

public class UISpriteFullScreen : MonoBehaviour
{
    public Camera uiCamera;

	void Start () 
	{
        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
        UIWidget widget = GetComponent<UIWidget>();

        Vector3 worldPos = new Vector3(0, Screen.height, 0);
        worldPos = uiCamera.ScreenToWorldPoint(worldPos);
        worldPos = transform.parent.InverseTransformPoint(worldPos);

        widget.width = (int)Mathf.Abs((worldPos.x * 2)) + 4;
        widget.height = (int)Mathf.Abs((worldPos.y * 2)) + 4;
	}
}
