/*
 * Makes a button open the localized not-implemented popup. The click listener is added on enable
 * and cleared on disable, so re-enabling never doubles it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpNotImplementedYet : MonoBehaviour
{
    [SerializeField]
    private Button mainButton;

    public void OnEnable()
    {
        if (mainButton == null)
        {
            mainButton = GetComponent<Button>();
        }

        mainButton.onClick.AddListener(ButtonClicked);
    }

    public void OnDisable()
    {
        // RemoveAllListeners clears only listeners added from code, not ones set in the inspector.
        mainButton.onClick.RemoveAllListeners();
    }

    private void ButtonClicked()
    {
        UI.UIManager.instance.ShowBasicPopUp  (Language.Get("NOT_IMPLEMENTED_TITLE"),
                                               Language.Get("NOT_IMPLEMENTED_TEXT"),
                                               true);
    }
}
