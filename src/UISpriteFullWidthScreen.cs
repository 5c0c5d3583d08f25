/*
 * Sets the attached UIWidget's width once at Start by mapping the top-left screen corner into the
 * parent's local space, doubling its x offset and adding 4; the height is left as is.
 */
using UnityEngine;

public class UISpriteFullWidthScreen : MonoBehaviour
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
	}
}
