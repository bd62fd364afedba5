/*
 * Shows the result text for a single frame: enabling starts a coroutine that, at the end of that
 * frame, deactivates the object and disables this component.
 */
using UnityEngine;
using System.Collections;

public class CoinsAchieved : MonoBehaviour
{
    [SerializeField] Animation m_TextAnim;
    [SerializeField] TMPro.TextMeshPro m_ResultText;

    public void OnEnable()
    {
        StartCoroutine(MovementFinished());
    }

    public void SetText(string text)
    {
        m_ResultText.text = text;
    }
    
    private IEnumerator MovementFinished()
    {
        yield return new WaitForEndOfFrame();
        
        gameObject.SetActive(false);
        this.enabled = false;
    }
}
