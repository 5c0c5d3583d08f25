/*
 * Caches the colliders and UI tweeners of active children once in Awake. On every enable it turns
 * those colliders back on and replays each tween from its start.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColliderData : MonoBehaviour {


	List<Collider> m_list = new List<Collider>();
	List<UITweener> m_tweenlist  = new List<UITweener>();
	void Awake()
	{
		Collider[] col = gameObject.GetComponentsInChildren<Collider>();
		for(int i=0;i<col.Length;i++)
		{
			m_list.Add(col[i]);
		}

		UITweener[] tween = gameObject.GetComponentsInChildren<UITweener>();
		for(int i=0;i<tween.Length;i++)
		{
			m_tweenlist.Add(tween[i]);
		}
	}

	void OnEnable()
	{
		for(int i=0;i<m_list.Count;i++)
		{
			m_list[i].enabled = true;
		}

		for(int i=0;i<m_tweenlist.Count;i++)
		{
			// Resetting before PlayForward makes the tween restart from its beginning on each
			// enable instead of resuming.
			m_tweenlist[i].ResetToBeginning();
			m_tweenlist[i].PlayForward();
		}
	}
}
