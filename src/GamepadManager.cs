using UnityEngine;

/// <summary>
/// The four gamepads, numbered 1 to 4 as Player.gamePadNr counts them; kept across scene loads.
/// </summary>
public class GamepadManager : MonoBehaviour
{
    public static GamepadManager singleton;

    Gamepad[] gamepads = { new Gamepad(1), new Gamepad(2), new Gamepad(3), new Gamepad(4) };

    void Awake()
    {
        if (singleton == null)
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        foreach (Gamepad gamepad in gamepads)
        {
            gamepad.Refresh();
        }
    }

    public int ConnectedTotal()
    {
        int connected = 0;
        foreach (Gamepad gamepad in gamepads)
        {
            if (gamepad.IsConnected)
                connected++;
        }
        return connected;
    }

    public Gamepad GetGamepad(int gamePadNr)
    {
        return gamepads[gamePadNr - 1];
    }
}
