/*
 * Base for pop-ups: enabling finds the UIDocument's Return_Btn and routes its clicks to the
 * subclass's ReturnToMenu, and disabling unhooks it, so overrides must call base.
 */
using UnityEngine;
using UnityEngine.UIElements;

public abstract class MenuPopUp : MonoBehaviour
{
    private Button returnButton;

    protected virtual void OnEnable()
    {
        returnButton = GetComponent<UIDocument>().rootVisualElement.Q<Button>("Return_Btn");
        returnButton.RegisterCallback<ClickEvent>(ReturnToMenu);
    }

    protected virtual void OnDisable()
    {
        returnButton.UnregisterCallback<ClickEvent>(ReturnToMenu);
    }

    protected abstract void ReturnToMenu(ClickEvent clickEvent);
}
