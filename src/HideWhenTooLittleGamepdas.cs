using UnityEngine;
using UnityEngine.UI;

public class HideWhenTooLittleGamepdas : MonoBehaviour
{
    public int playerNr;
    public int gamePadNr;
    public bool playerReady;
    // Update is called once per frame
    void Update()
    {
        // A player is ready when at least gamePadNr gamepads are connected; the image is shown
        // only while that is not so.
        gamePadNr = GameMaster.singleton.setupPlayers[playerNr].gamePadNr;
        //check for gamepads on all players
        if (GamepadManager.singleton.ConnectedTotal() < gamePadNr)
        {
            GetComponent<Image>().enabled = true;
            playerReady = false;
        }
        else
        {
            GetComponent<Image>().enabled = false;
            playerReady = true;
        }
    }
}
