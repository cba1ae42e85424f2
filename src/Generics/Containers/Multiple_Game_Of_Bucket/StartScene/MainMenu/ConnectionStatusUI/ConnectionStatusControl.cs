/*
 * Shows the player's sign-in state on the start menu and offers a retry when it fails. Start
 * begins authentication, writes the current status once, then starts a coroutine that re-reads the
 * shared UGSAuthentication.connectionStatus every frame. Each frame it updates the label text and
 * shows the retry button only for the Failed state. The display itself lives in
 * ConnectionStatusUI, which must be on the same GameObject.
 */
using UnityEngine;

public class ConnectionStatusControl : MonoBehaviour
{
    ConnectionStatusUI connectionStatusUI;

    private void Awake()
    {
        connectionStatusUI = GetComponent<ConnectionStatusUI>();
    }
    void Start()
    {
        UGSAuthentication.AuthenticatePlayer();
        // The text is written once here so the label is filled before the coroutine's first frame
        // runs.
        SetConnectionText(UGSAuthentication.connectionStatus);
        StartCoroutine(ConnectionStatus());
    }

    private System.Collections.IEnumerator ConnectionStatus()
    {

        // The loop ends once this component or its GameObject is disabled, which stops the
        // per-frame polling.
        while (isActiveAndEnabled)
        {
            SetConnectionText(UGSAuthentication.connectionStatus);
            if (UGSAuthentication.connectionStatus == UGSConnectionStatus.Failed)
            {
                connectionStatusUI.SetRetryButtonVisible(true);
            }
            else
            {
                connectionStatusUI.SetRetryButtonVisible(false);
            }
            yield return null;
        }

    }

    private void SetConnectionText(UGSConnectionStatus connectionStatus)
    {
        // Any status value outside these four cases throws, so a new enum member needs its own
        // message here.
        string statusMessage = connectionStatus switch
            {
                UGSConnectionStatus.Disconnected => "Not connected",
                UGSConnectionStatus.Connecting => "Connecting",
                UGSConnectionStatus.Connected => "Connected",
                UGSConnectionStatus.Failed => "Failed to connect",
                _ => throw new System.ArgumentOutOfRangeException(),
            };
        connectionStatusUI.SetConnectionStatus(statusMessage);
    }
}
