/*
 * Debug-build console: a three-finger triple tap near the right or top edge opens the on-screen
 * keyboard. When typing finishes, Update splits the text into a command name and space-separated
 * arguments and calls the action registered under that name. Register and Unregister maintain the
 * name-to-action map. Open and Close own the one keyboard instance that Update polls each frame.
 */
using Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Cheetah : Singleton<Cheetah>
{
    private TouchScreenKeyboard m_Keyboard;
    private Dictionary<string, Action<string[]>> m_Commands = new Dictionary<string, Action<string[]>>();

    /// <summary>
    /// Opens only when every touch has a tapCount of 3 or more and lies in the outer fifth of the
    /// screen, meaning its normalized x or y is at least 0.8. On a 1000×1000 screen, a touch at
    /// (900, 100) gives x 0.9 and passes; a touch at (500, 500) fails and ends the loop.
    /// </summary>
    void CheckInput()
    {
        if (!Debug.isDebugBuild)
            return;

        // Are there at least 3 fingers touching the screen?
        if (Input.touchCount >= 3)
        {
            bool result = true;
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.touches[i];
                // Is it the triple tap?
                if (touch.tapCount >= 3)
                {
                    // Is it near the right or top edge?
                    Vector2 fs = touch.position;
                    fs.x /= Screen.width;
                    fs.y /= Screen.height;
                    if (fs.x < 0.8f && fs.y < 0.8f)
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
                if (!result)
                    break;
            }
            if (result)
            {
                Open();
            }
        }
    }

    public void Open()
    {
        if (!Debug.isDebugBuild)
            return;
        if (!TouchScreenKeyboard.isSupported)
            return;

        // Keeps a keyboard that is still showing from being replaced.
        if (m_Keyboard != null && m_Keyboard.active)
            return;
        
        m_Keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.ASCIICapable);
    }

    public void Close()
    {
        if (m_Keyboard != null)
        {
            m_Keyboard.active = false;
        }
        // Nulling the reference stops Update from reading the finished keyboard again.
        m_Keyboard = null;
    }

    public bool Register(string name, Action<string[]> command)
    {
        // The first registration wins; a second one under the same name is refused and returns
        // false.
        if (m_Commands.ContainsKey(name))
        {
            Debug.LogWarning("Command " + name + " already registered! Will not register again. ");
            return false;
        }
        m_Commands.Add(name, command);
        return true;
    }

    public bool Unregister(string name)
    {
        return m_Commands.Remove(name);
    }

    void Update()
    {
        CheckInput();

        if (m_Keyboard != null && m_Keyboard.done)
        {
            if (m_Keyboard.wasCanceled)
            {
                Close();
                return;
            }        
            // finally closes the keyboard even when the command throws, so the same finished text
            // is not executed again next frame.
            try
            {
                Execute(m_Keyboard.text);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Close();
            }
        }
    }

    void Execute(string input)
    {
        string commandName = null;
        string[] parameters = null;
        // Splits at the first space: "give coins 100" gives the name "give" and the arguments
        // ["coins", "100"]. With no space, the arguments array is null. Consecutive spaces leave
        // empty entries, because Trim does not remove them.
        int ai = input.IndexOf(' ');
        if (ai == -1)
        {
            if (input.Length > 0)
                commandName = input;
        }
        else
        {
            commandName = input.Substring(0, ai);
            parameters = input.Substring(ai + 1).Split(' ');
            for (int i = 0; i < parameters.Length; i++)
            {
                parameters[i] = parameters[i].Trim();
            }
        }
        // Empty input and unregistered names are ignored without any message.
        if (commandName == null)
            return;
        if (!m_Commands.ContainsKey(commandName))
            return;
        m_Commands[commandName](parameters);
    }
}
