using UnityEngine;
using System.Collections;
using Navigation;

/// <summary>
/// Transition behaviour that plays an Animator state and waits until the longest clip on that layer
/// has finished.
/// </summary>
public class NavAnimation : NavigatorBehaviour
{
    [SerializeField]
    private Animator m_Animator = null;

    [SerializeField]
    private string m_LayerName = null;

    [SerializeField]
    private string m_StateName = null;
    	
    protected internal override IEnumerator Transite()
    {
		// State hash uses the full "Layer.State" path when a layer name is set, otherwise the bare
		// state name.
		int hash = Animator.StringToHash (string.IsNullOrEmpty (m_LayerName) ? m_StateName : (m_LayerName + '.' + m_StateName));
		m_Animator.Play (hash);

		// Play takes effect on the Animator's next update, so the clip info is read a frame later;
		// without a layer name the state is on the base layer (0).
		yield return null;
		AnimatorClipInfo[] clipInfo = m_Animator.GetCurrentAnimatorClipInfo (string.IsNullOrEmpty (m_LayerName) ? 0 : m_Animator.GetLayerIndex (m_LayerName));

		float time = 0.0f;
		for (int i = 0; i < clipInfo.Length; ++i) {
			time = Mathf.Max (time, clipInfo [i].clip.length);
		}
		// Example: clips of 0.5s and 1.2s give a 1.2s wait from now.
		float end = Time.time + time;

		while (Time.time < end) {
			yield return null;
		}
    }
};
