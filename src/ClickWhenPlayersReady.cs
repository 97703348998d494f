/*
 * Each frame, counts the ready flags across playersXes and makes the start button clickable once
 * that count reaches the chosen player count; a single player never waits.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickWhenPlayersReady : MonoBehaviour
{
    //can Start when all Players are there

    public HideWhenTooLittleGamepdas[] playersXes;
    public int readyPlayers;
    public Button myButton;
    public Slider playerSlider;

    // Update is called once per frame
    void Update()
    {
        readyPlayers = 0;
        for (int i = 0; i < playersXes.Length; i++)
        {
            if (playersXes[i].playerReady)
                readyPlayers++;
        }
        if(readyPlayers >= playerSlider.value || playerSlider.value == 1)
        {
            myButton.interactable = true;
        }
        else
        {
            myButton.interactable = false;
        }
    }
}
