/*
 * Draws an immediate-mode debug column of labelled buttons once loading has ended with a login
 * payload, and shows the text of the last exception thrown while drawing it.
 */
using Messages;
using UnityEngine;
using System;
using UI;

public class AnimationDebug : MonoBehaviour
{
    private bool m_CanShowUI;
    private string m_LastException = string.Empty;

    private void OnEnable()
    {
        Loader.OnLoadingEnded += HandleOnLoadingEnded;
    }

    private void OnDisable()
    {
        Loader.OnLoadingEnded -= HandleOnLoadingEnded;
    }

    /// <summary>
    /// Loader raises this when loading ends; a null payload keeps the column hidden, so it appears
    /// only after loading ends with a non-null payload.
    /// </summary>
    private void HandleOnLoadingEnded(LoginPayload loginResponse)
    {
        m_CanShowUI = loginResponse != null;
    }

    private void OnGUI()
    {
        if (!m_CanShowUI)
        {
            return;
        }

        try
        {
            // The area starts 100 pixels from the top and is 80 wide and 500 tall; the five
            // 80-pixel buttons take 400 of it, which leaves room for the label.
            GUILayout.BeginArea(new Rect(0, 100, 80, 500));
            {
                if (GUILayout.Button("Wheel", GUILayout.Height(80)))
                {
                }
                if (GUILayout.Button("Island", GUILayout.Height(80)))
                {
                }
                if (GUILayout.Button("Reward", GUILayout.Height(80)))
                {
                }             
                if (GUILayout.Button("Attack", GUILayout.Height(80)))
                {
                }
                if (GUILayout.Button("Steal", GUILayout.Height(80)))
                {
                }

                GUILayout.Label(m_LastException);

            }
            GUILayout.EndArea();
        }
        catch(Exception e)
        {
            // The stored text is drawn by the label on later OnGUI passes and stays until another
            // exception replaces it.
            m_LastException = e.ToString();
        }

       
    }
}
