using UnityEngine;

/// <summary>
/// Hands its object back to FN's pool once _time seconds have passed since it was enabled.
/// </summary>
public class RemoveObjectTime : MonoBehaviour
{
	public float _time;
	float m_fEnableTime;

	void OnEnable()
	{
		m_fEnableTime = Time.time;
	}

	void Update()
	{
		if (Time.time - m_fEnableTime >= _time)
		{
			FN.DestroyObject(gameObject);
		}
	}
}
