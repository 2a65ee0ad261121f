/*
 * Serves menu-style scenes: Start resets the stored level, score and music setting, and a key
 * press or click loads NextScene in any scene except Menu. In GameOver, requests within one second
 * of loading are dropped.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{


    public string NextScene;

    public void Start()
    {
        PlayerPrefs.SetInt("CurrentLevel", 0);
        PlayerPrefs.SetInt("Score", 0);
        PlayerPrefs.SetString("Music", "On");
    }

    public void Update()
    {
        // In Menu only the public methods change scenes.
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            if (SceneManager.GetActiveScene().name != "Menu")
            {
                GoToNextScene();
            }
        }
    }

    public void GoToNextScene()
    {
        if (SceneManager.GetActiveScene().name == "GameOver" && Time.timeSinceLevelLoad < 1)
        {
            return;
        }

        SceneManager.LoadScene(NextScene);
    }

    public void LoadLevel(string level)
    {
        SceneManager.LoadScene(level);
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
