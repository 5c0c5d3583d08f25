/*
 * Ties one list entry to a spawned unit model. Init records the unit id, collects the model's mesh
 * renderers and first Spine skeleton, and shades the meshes through a property block by ownership:
 * _FillPhase is 0 for owned units and 0.9 otherwise. OnEnable reapplies that shading, and
 * SetMyUnit clears it after a purchase. Each frame, Update sets the meshes' sorting order from the
 * target widget's draw call plus Depth, which SetMyunit raises for the selected entry. A click
 * plays the run animation only on the selected entry, and only when none is already playing.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;
using System.Collections.Generic;

public class UnitListItem : MonoBehaviour {
  public int m_UnitType;
  MeshRenderer[] m_MeshList;
  MaterialPropertyBlock m_block;

  SkeletonAnimation m_SpineAnimation;

  List<Material> m_materials = new List<Material>();
  public UIWidget m_target;
  private Renderer[] _renderers;
  private int _old;
  public int RenderQ;

  /// <summary>
  /// Added to the widget's render queue: 100 when selected, -1 otherwise, and 1 before SetMyunit is
  /// first called.
  /// </summary>
  private int Depth = 1;

  bool m_SelectUnit;
  Coroutine m_AnimationEvent;
  void Start () {
	}

  void Update() {
    int q = 1;
    if (m_target != null)
    {
      if (m_target.drawCall != null)
      {
        // Example: a draw call render queue of 3000 on the selected entry gives sorting order
        // 3100.
        q = m_target.drawCall.renderQueue;
      }
    }
    q += Depth;
    RenderQ = q;

    // Sorting orders are written only when the value changes. The first Update already differs
    // from the initial _old of 0, so Init must have run before it.
    if (_old != q)
    {
      _old = q;

      for (int i = 0; i < m_MeshList.Length; ++i)
      {
        m_MeshList[i].sortingOrder = q;
      }
    }
  }

  public void SetMyUnit()
  {
      m_block = new MaterialPropertyBlock();
      m_block.SetFloat("_FillPhase", 0);

      for (int j = 0; j < m_MeshList.Length; ++j)
      {
          m_MeshList[j].SetPropertyBlock(m_block);

          for (int k = 0; k < m_MeshList[j].materials.Length; ++k) {
              m_materials.Add(m_MeshList[j].materials[k]);
          }

      }

  }

	public void Init (int type, GameObject obj) {
    m_UnitType = type;

    _renderers = this.GetComponentsInChildren<Renderer>();

    m_block = new MaterialPropertyBlock();

    if (SaveDataManager.m_UnitData.IsMyUnit(type))
    {
      m_block.SetFloat("_FillPhase", 0);
    }
    else
    {
      m_block.SetFloat("_FillPhase",0.9f);
    }

    m_MeshList = obj.GetComponentsInChildren<MeshRenderer>();
    m_materials.Clear();
    for (int i = 0; i < m_MeshList.Length; ++i)
    {
      m_MeshList[i].SetPropertyBlock(m_block);

      for (int j = 0; j < m_MeshList[i].materials.Length; ++j) {
        m_materials.Add(m_MeshList[i].materials[j]);
      }
    }

	SkeletonAnimation[] skeletons = obj.GetComponentsInChildren<SkeletonAnimation> ();
	// Requires the model to contain at least one SkeletonAnimation.
	m_SpineAnimation = skeletons [0];
	}

  void OnEnable()
  {
    // A disable stopped any run animation, so a click may start one again.
    m_AnimationEvent = null;

    // A type of 0 or a missing block or mesh list means Init has not run yet, so there is nothing
    // to shade.
    if (m_UnitType == 0 || m_block == null || m_MeshList == null)
    {
      return;
    }

   

    if (SaveDataManager.m_UnitData.IsMyUnit(m_UnitType))
    {
      m_block.SetFloat("_FillPhase", 0);
    }
    else
    {
      m_block.SetFloat("_FillPhase", 0.9f);
    }

    for (int i = 0; i < m_MeshList.Length; ++i)
    {
      m_MeshList[i].SetPropertyBlock(m_block);
    }
  }


  public void SelectUnit()
  {
     if(m_SelectUnit == false)
        return;

     // Holding the coroutine handle blocks overlapping runs until PlayAnimation clears it.
     if(m_AnimationEvent == null)
        m_AnimationEvent = StartCoroutine(PlayAnimation());
  }

  void OnClick()
  {
    SelectUnit();
  }
  
  IEnumerator PlayAnimation()
  {
    yield return null;

	var track = m_SpineAnimation.state.SetAnimation(0, "Runing", false);
	m_SpineAnimation.state.AddAnimation(0, "Idle", true, 0f);

	// Waits for the run animation's end time in seconds before another click may start it.
	yield return new WaitForSeconds(track.AnimationEnd);

    m_AnimationEvent = null;

    yield break;
  }
  void OnPress(bool pressed)
  {
  }

  public void SetMyunit(bool myunit)
  {
    if (myunit)
    {
      Depth = 100;
    }
    else
    {
      Depth = -1;
    }

    m_SelectUnit = myunit;

  }
}
