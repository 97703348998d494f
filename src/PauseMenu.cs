/*
 * Each press of Cancel toggles pause: it sets timeScale to 0 and shows the menu, then restores
 * timeScale 1 and hides it.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public bool pauseActive;
    public GameObject pauseMenu;

    // Update is called once per frame
    void Update()
    {
        // Update still runs at timeScale 0, so the same button can unpause.
        if(Input.GetButtonDown("Cancel"))
        {
            if(!pauseActive)
            {
                pauseActive = true;
                Time.timeScale = 0;
                pauseMenu.SetActive(true);
            }
            else
            {
                pauseActive = false;
                Time.timeScale = 1;
                pauseMenu.SetActive(false);
            }
        }
    }
}
