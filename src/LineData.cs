/*
 * Manages one line of blocks. It recolors registered materials and tracks the hit and death
 * effects spawned on its blocks. AttackEvent and RemoveEvent snapshot the children and start a
 * timer. Update then tips and slides those children for half a second, and DeleteObj destroys
 * them, the effects and the line itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LineData : MonoBehaviour
{
	List<Transform> m_transList = new List<Transform>();
	List<GameObject> m_HitSfxList = new List<GameObject>();
	List<Material> m_matList = new List<Material>();
	bool m_bRemoveMode;
	float m_fRemoveTime;
	Transform m_trans;

	void Awake()
	{
	}

	void Start()
	{
		// Init also assigns m_trans if it runs before Start.
		m_trans = this.transform;
	}

	public void AddMat(Material _mat, Color _color, Color _incolor)
	{
		_mat.SetColor("_Color", _color);
		_mat.SetColor("_InColor", _incolor);
		m_matList.Add(_mat);
	}

	void Update()
	{
		if (!m_bRemoveMode) return;

		// Doubling elapsed time gives a half-second animation: 0.25 s after the event, timeCount
		// is 0.5, halfway through the tilt.
		float timeCount = (Time.time - m_fRemoveTime) * 2f;
		if (timeCount > 1f)
		{
			timeCount = 1f;

			DeleteObj();
			return;
		}


		for (int i = 0; i < m_transList.Count; i++)
		{
			Transform t = m_transList[i];
			// The offset comes from the child's y rotation, scaled by 30 per second, plus a
			// downward move of 10 units per second.
			Vector3 vAngle = FN.GetAngle360ToDiraion(-t.localEulerAngles.y + 90f, Time.deltaTime * 30f) + (new Vector3(0, Time.deltaTime * -10f, 0));
			t.localPosition += vAngle;

			// The x rotation goes from 0 to 90 degrees as timeCount goes from 0 to 1, keeping the
			// current y rotation.
			t.localEulerAngles = Vector3.Lerp(new Vector3(0, t.localEulerAngles.y, 0), new Vector3(90f, t.localEulerAngles.y, 0f), timeCount);
		}
	}
	public void AddUnitHitSfx(Vector3 pos, GameObject hitblock, Color _ballColor)
	{
		GameObject hitSfx = FN.CreateGameObject(hitblock.transform, ResourcesManager.Load(Global.Instance.UnitHitObjName), Vector3.zero, new Vector3(0, 0, UnityEngine.Random.RandomRange(0f, 360f)), false);
		RemoveObjectTime _remove = hitSfx.GetComponent<RemoveObjectTime>();
		_remove._time = 20f;
		hitSfx.transform.position = pos + new Vector3(0f, 0.05f, 0f);

		// Tracking the effect lets DeleteObj destroy it together with the line.
		m_HitSfxList.Add(hitSfx);
	}
	public void DeathSfx(Vector3 pos, GameObject hitblock)
	{
		GameObject _Effect = FN.CreateGameObject(hitblock.transform, ResourcesManager.Load(Global.Instance.UnitDeathObjName), pos, new Vector3(0f, 0f, UnityEngine.Random.RandomRange(0f, 360f)), false);
		RemoveObjectTime _remove = _Effect.GetComponent<RemoveObjectTime>();
		_remove._time = 20f;
		_Effect.transform.position = pos + new Vector3(0f, 0.05f, 0f);

		m_HitSfxList.Add(_Effect);
	}

	public void ResetLine()
	{
		m_transList.Clear();
		for (int i = 0; i < m_trans.childCount; i++)
		{
			m_transList.Add(m_trans.GetChild(i));
		}

		DeleteObj();
		Init();
	}
	public void DeleteObj()
	{
		for (int i = 0; i < m_HitSfxList.Count; i++)
		{
			FN.DestroyObject(m_HitSfxList[i], false);
		}

		m_HitSfxList.Clear();

		for (int i = 0; i < m_transList.Count; i++)
		{
			Transform _child = m_transList[i];
			_child.parent = null;
			FN.DestroyObject(_child.gameObject, false);
		}
		m_transList.Clear();
		FN.DestroyObject(this.gameObject, false);
	}
	public void Init()
	{
		m_bRemoveMode = false;
		m_fRemoveTime = 0f;
		m_HitSfxList.Clear();

		for (int i = 0; i < m_matList.Count; i++)
		{
			m_matList[i] = null;
		}
		m_matList.Clear();

		if (m_trans == null) m_trans = this.transform;
	}

	public void AttackEvent(Color _color)
	{
		for (int i = 0; i < m_matList.Count; i++)
		{
			m_matList[i].SetColor("_Color", _color);
		}

		m_transList.Clear();
		for (int i = 0; i < m_trans.childCount; i++)
		{
			m_transList.Add(m_trans.GetChild(i));
		}

		// Disabling every child collider stops further hits on this line while it animates.
		Collider[] colli = this.gameObject.GetComponentsInChildren<Collider>();
		for (int i = 0; i < colli.Length; i++)
		{
			colli[i].enabled = false;
		}
		m_bRemoveMode = true;
		m_fRemoveTime = Time.time;

		// Once unparented, the line no longer follows its former parent's movement during the
		// animation.
		m_trans.parent = null;
	}

	public void RemoveEvent()
	{
		// RemoveEvent starts the same animation as AttackEvent but leaves colors, colliders and
		// parent unchanged.
		m_transList.Clear();
		for (int i = 0; i < m_trans.childCount; i++)
		{
			m_transList.Add(m_trans.GetChild(i));
		}
		m_bRemoveMode = true;
		m_fRemoveTime = Time.time;
	}
}
