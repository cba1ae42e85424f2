/*
 * Keeps the main-menu buttons usable only while authentication reports Connected. On enable it
 * disables them, then polls the shared status every frame until the component is disabled, so
 * re-enabling the menu restarts the check.
 */
using UnityEngine;

public class MainMenuControl : MonoBehaviour
{
    MainMenuUI mainMenuUI;
    private void Awake()
    {
        mainMenuUI = GetComponent<MainMenuUI>();
    }
    void Start()
    {
        mainMenuUI.SetStatusLabelText("");
    }

    void OnEnable()
    {
       
        mainMenuUI.DisableButtons();
        StartCoroutine(ConnectionStatus());
    }

    private System.Collections.IEnumerator ConnectionStatus()
    {

        while (isActiveAndEnabled)
        {
            if (UGSAuthentication.connectionStatus == UGSConnectionStatus.Connected)
            {
                mainMenuUI.EnableButtons();
            }
            else
            {
                mainMenuUI.DisableButtons();
            }
            yield return null;
        }

    }
}
