/*
 * Serializable per-player settings (name, color, gamepad binding, keyboard keys), copied from
 * GameMaster's setup list into each spawned car.
 */
using UnityEngine;

[System.Serializable]
public class Player
{
    public int playerNr;
    public string playerName;
    public Color playerColor;
    public SimpleController playerController;
    public bool gamePad;
    public int gamePadNr = 1;

    public KeyCode gas = KeyCode.W;
    public KeyCode brakes = KeyCode.S;
    public KeyCode left = KeyCode.A;
    public KeyCode right = KeyCode.D;
}
