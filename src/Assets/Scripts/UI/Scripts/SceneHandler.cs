using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneHandler : MonoBehaviour
{
    //The menu screens this handler swaps between, filled by the scene
    [SerializeField] private GameObject[] menuScreens;

    public string lobbySceneName;

    //Shows the named screen and hides the other menu screens
    public void SwapUI(string uiName)
    {
        foreach (GameObject screen in menuScreens)
        {
            screen.SetActive(screen.name == uiName);
        }
    }

    //Shows the named screen over the current one
    public void OverlayUI(string uiName)
    {
        foreach (GameObject screen in menuScreens)
        {
            if (screen.name == uiName)
            {
                screen.SetActive(true);
            }
        }
    }

    public void LoadSceneByName(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
