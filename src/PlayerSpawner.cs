/*
 * On start, creates one player rig per chosen player, in a row to this object's right, and copies
 * each slot's settings from GameMaster.setupPlayers into that rig's controller.
 * GameMaster.singleton must exist, and setupPlayers must hold at least amountOfPlayers entries.
 */
using UnityEngine;

public class PlayerSpawner : MonoBehaviour
{
    public GameObject playerSetupPrefab;
    public float horizontalSpace = 3;

    // Start is called before the first frame update
    void Start()
    {
        
        for (int i = 0; i < GameMaster.singleton.amountOfPlayers; i++)
        {
            // With horizontalSpace 3, player index 2 spawns 6 units to the right.
            GameObject currentPlayerSetup = Instantiate(playerSetupPrefab, this.transform.position + (this.transform.right * i * horizontalSpace), Quaternion.identity);

            PlayerSetup cPS = currentPlayerSetup.GetComponent<PlayerSetup>();

            // Only the first rig keeps its audio listener, audio enabler and trigger collider,
            // since a scene should have one active AudioListener.
            if (i != 0)
            {
                cPS.playerAudioListener.enabled = false;
                cPS.playerAudioEnabler.enabled = false;
                cPS.triggerCollider.enabled = false;
            }

            cPS.playerController.myPlayer.gamePad = GameMaster.singleton.setupPlayers[i].gamePad;
            cPS.playerController.myPlayer.playerName = GameMaster.singleton.setupPlayers[i].playerName;
            cPS.playerController.myPlayer.playerNr = GameMaster.singleton.setupPlayers[i].playerNr;
            cPS.playerController.myPlayer.gamePadNr = GameMaster.singleton.setupPlayers[i].gamePadNr;
            cPS.playerController.myPlayer.playerColor = GameMaster.singleton.setupPlayers[i].playerColor;
        }
    }

    
}
