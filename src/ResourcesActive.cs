using UnityEngine;

/// <summary>
/// Added by FN's object pool to each pooled object; IsActive is false while the object waits in the
/// pool.
/// </summary>
public class ResourcesActive : MonoBehaviour
{
	public bool IsActive;
}
