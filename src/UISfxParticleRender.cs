/*
 * Keeps the child renderers found at Start drawing relative to an NGUI widget. It sets every
 * material's renderQueue to the widget's draw-call queue plus Depth, and does so only when that
 * sum changes.
 */
using UnityEngine;

public class UISfxParticleRender : MonoBehaviour
{
	public UIWidget m_target;

	private Renderer[] _renderers;
	private int _old;

	public int Depth = 1;
	
	void Start ()
	{
		_renderers = GetComponentsInChildren<Renderer>();
	}
	
	void Update ()
	{
		if (m_target == null || m_target.drawCall == null)
			return;
		
		int renderQueue = m_target.drawCall.renderQueue;
		renderQueue += Depth;
		
		if (_old != renderQueue)
		{
			_old = renderQueue;
			for (int r = 0; r < _renderers.Length; r++)
			{	
				Renderer rr = _renderers[r];
				for (int i = 0; i < rr.materials.Length; i++)
				{
					rr.materials[i].renderQueue = _old;
				}
			}
		}
	}
}
