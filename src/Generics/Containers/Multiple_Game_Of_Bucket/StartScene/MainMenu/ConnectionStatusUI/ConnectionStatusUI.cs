/*
 * Holds the status label and retry button, taking the first Label and first Button found in the
 * UIDocument tree when enabled. The retry button hides on enable, and clicking it restarts
 * authentication; ConnectionStatusControl sets the text and button visibility afterwards.
 */
using UnityEngine;
using UnityEngine.UIElements;
public class ConnectionStatusUI : MonoBehaviour
{
    private Label connectionStatusLabel;
    private Button retryButton;

    private void OnEnable()
    {
        //Get Labels
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        connectionStatusLabel = root.Query<Label>().First();
        retryButton = root.Query<Button>().First();


        //Register Callbacks
        retryButton.RegisterCallback<ClickEvent>(RetryConnection);
        SetRetryButtonVisible(false);
    }
    private void OnDisable()
    {
        retryButton.UnregisterCallback<ClickEvent>(RetryConnection);
    }

    public void SetConnectionStatus(string connectionMessage)
    {
        connectionStatusLabel.text = connectionMessage;
    }

    public void SetRetryButtonVisible(bool isVisible)
    {
        // Setting visible to false hides the button but keeps its layout space.
        retryButton.visible = isVisible;
    }
    private void RetryConnection(ClickEvent clickEvent)
    {
        UGSAuthentication.AuthenticatePlayer();
    }
}
