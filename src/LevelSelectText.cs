/*
 * Every frame, shows the scene name currently chosen in the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectText : MonoBehaviour
{
    public Text myText;
    void Update()
    {
        myText.text = MainMenu.singleton.sceneToLoad;
    }
}
