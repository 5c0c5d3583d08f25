/*
 * Restarts groups of NGUI tweens after a delay. SetEvent activates each tween's object, rewinds
 * the tween and plays it forward, handling scale tweens first, then position, rotation and alpha.
 * Update counts m_watingTime up to m_WatTime and fires SetEvent once when the delay is reached.
 * ResetEvent hides all tween objects and restarts that countdown, or plays at once when the delay
 * is zero. StopEvent only disables the tween components and leaves their objects visible.
 */
using UnityEngine;

public class SfxTweenReset : MonoBehaviour
{
    public TweenPosition[] m_TeenerPosEvent;
    public TweenScale[] m_TeenerScaleEvent;
    public TweenRotation[] m_TeenerRotEvent;
    public TweenAlpha[] m_TeenenAlphaEvent;

    /// <summary>
    /// Delay in seconds before the tweens play; 0 means no countdown.
    /// </summary>
    public float m_WatTime;
    /// <summary>
    /// Starts at 0, so the first countdown runs from the moment the component starts updating.
    /// </summary>
    float m_watingTime;

    void Update()
    {
        // Fires once per countdown. With m_WatTime 0.5 and frames of 0.2 s, the timer reads 0.2,
        // 0.4 and 0.6 and plays on the third frame; after that, 0.6 is no longer below 0.5.
        if (m_watingTime < m_WatTime)
        {
            m_watingTime += Time.deltaTime;

            if (m_watingTime >= m_WatTime)
            {
                SetEvent();
            }
        }
    }

    public void StopEvent()
    {
        for (int i = 0; i < m_TeenerScaleEvent.Length; i++)
        {
            UITweener tween = m_TeenerScaleEvent[i];
            tween.enabled = false;
        }

        for (int i = 0; i < m_TeenerPosEvent.Length; i++)
        {
            UITweener tween = m_TeenerPosEvent[i];
            tween.enabled = false;
        }

        for (int i = 0; i < m_TeenerRotEvent.Length; i++)
        {
            UITweener tween = m_TeenerRotEvent[i];
            tween.enabled = false;
        }

        for (int i = 0; i < m_TeenenAlphaEvent.Length; i++)
        {
            UITweener tween = m_TeenenAlphaEvent[i];
            tween.enabled = false;
        }
    }

    public void ResetEvent()
    {
        if (m_WatTime == 0)
        {
            SetEvent();
        }
        else
        {
            // The hidden objects reappear only when SetEvent runs at the end of the countdown.
            m_watingTime = 0;

            for (int i = 0; i < m_TeenerScaleEvent.Length; i++)
            {
                UITweener tween = m_TeenerScaleEvent[i];
                tween.gameObject.SetActive(false);
            }

            for (int i = 0; i < m_TeenerPosEvent.Length; i++)
            {
                UITweener tween = m_TeenerPosEvent[i];
                tween.gameObject.SetActive(false);
            }

            for (int i = 0; i < m_TeenerRotEvent.Length; i++)
            {
                UITweener tween = m_TeenerRotEvent[i];
                tween.gameObject.SetActive(false);
            }

            for (int i = 0; i < m_TeenenAlphaEvent.Length; i++)
            {
                UITweener tween = m_TeenenAlphaEvent[i];
                tween.gameObject.SetActive(false);
            }
        }
    }

    void SetEvent()
    {
        for (int i = 0; i < m_TeenerScaleEvent.Length; i++)
        {
            UITweener tween = m_TeenerScaleEvent[i];
            tween.gameObject.SetActive(true);
            // Rewinding before PlayForward makes every call restart from the first frame, even if
            // the tween had already finished.
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        for (int i = 0; i < m_TeenerPosEvent.Length; i++)
        {
            UITweener tween = m_TeenerPosEvent[i];
            tween.gameObject.SetActive(true);
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        for (int i = 0; i < m_TeenerRotEvent.Length; i++)
        {
            UITweener tween = m_TeenerRotEvent[i];
            tween.gameObject.SetActive(true);
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        for (int i = 0; i < m_TeenenAlphaEvent.Length; i++)
        {
            UITweener tween = m_TeenenAlphaEvent[i];
            tween.gameObject.SetActive(true);
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
}
