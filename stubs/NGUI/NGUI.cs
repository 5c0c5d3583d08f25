// Stand-in for the NGUI interface library: the widgets, tweens, centring and localization that the
// game's scripts call, with no drawing. Taps and drags are the host's part.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall
{
    public int renderQueue = 3000;
}

public class UIWidget : MonoBehaviour
{
    public int width = 100;
    public int height = 100;
    public Color color = Color.white;
    public UIDrawCall drawCall = new UIDrawCall();
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public float fillAmount = 1f;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UIPanel : MonoBehaviour { }

/// <summary>Nothing is scrolled here: the content keeps its place.</summary>
public class UIScrollView : MonoBehaviour
{
    public void ResetPosition() { }
}

public class UIScrollBar : MonoBehaviour
{
    public float value;
}

/// <summary>value is what the player typed.</summary>
public class UIInput : MonoBehaviour
{
    public string value = "";
}

/// <summary>Sits on a grid: centring a child moves the grid so that the child is in the middle.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject { get; private set; }

    public void CenterOn(Transform target)
    {
        if (target == null)
            return;
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(-target.localPosition.x, p.y, p.z);
        centeredObject = target.gameObject;
    }

    void OnEnable()
    {
        Transform nearest = null;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf && (nearest == null
                || Mathf.Abs(transform.localPosition.x + child.localPosition.x) < Mathf.Abs(transform.localPosition.x + nearest.localPosition.x)))
                nearest = child;
        }
        CenterOn(nearest);
    }
}

/// <summary>A table whose first row is "KEY,language,..."; each following row is a key and its texts.</summary>
public static class Localization
{
    static readonly Dictionary<string, string> s_Texts = new Dictionary<string, string>();

    public static bool LoadCSV(TextAsset asset, bool merge)
    {
        if (!merge)
            s_Texts.Clear();
        string[] rows = asset.text.Replace("\r", "").Split('\n');
        for (int i = 1; i < rows.Length; i++)
        {
            string[] cells = rows[i].Split(',');
            if (cells.Length > 1 && cells[0] != "")
                s_Texts[cells[0]] = cells[1];
        }
        return true;
    }

    public static string Get(string key)
    {
        return s_Texts.TryGetValue(key, out string text) ? text : key;
    }
}

/// <summary>Sets the label on its object to the key's text.</summary>
public class UILocalize : MonoBehaviour
{
    public string key = "";

    void OnEnable() { OnLocalize(); }

    void OnLocalize()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null && key != "")
            label.text = Localization.Get(key);
    }
}

public static class NGUITools
{
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera camera in Host.All<Camera>())
            if (camera.gameObject.layer == layer)
                return camera;
        return null;
    }
}

/// <summary>Runs from "from" to "to" over the duration while enabled, then disables itself.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    float m_Factor;

    public void ResetToBeginning()
    {
        m_Factor = 0f;
        Sample(0f);
    }

    public void PlayForward() { enabled = true; }

    void Update()
    {
        m_Factor = duration > 0f ? Mathf.Clamp01(m_Factor + Time.deltaTime / duration) : 1f;
        Sample(m_Factor);
        if (m_Factor >= 1f)
            enabled = false;
    }

    protected abstract void Sample(float factor);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void Sample(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void Sample(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenRotation : UITweener
{
    public Vector3 from, to;

    protected override void Sample(float factor) { transform.localEulerAngles = Vector3.Lerp(from, to, factor); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    protected override void Sample(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.color.a = from + (to - from) * factor;
    }
}
