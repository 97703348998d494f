using XInputDotNetPure;

/// <summary>
/// One gamepad, numbered 1 to 4; its state is read from the device by GamepadManager every frame.
/// </summary>
public class Gamepad
{
    readonly PlayerIndex index;
    GamePadState state;

    public Gamepad(int number)
    {
        index = (PlayerIndex)(number - 1);
    }

    public bool IsConnected => state.IsConnected;

    public void Refresh()
    {
        state = GamePad.GetState(index);
    }

    public float GetTrigger_R()
    {
        return state.Triggers.Right;
    }

    public float GetTrigger_L()
    {
        return state.Triggers.Left;
    }

    // True while the button is held.
    public bool GetButton(string button)
    {
        if (button == "A")
            return state.Buttons.A == ButtonState.Pressed;
        if (button == "B")
            return state.Buttons.B == ButtonState.Pressed;
        return false;
    }

    public GamePadThumbSticks.StickValue GetStick_L()
    {
        return state.ThumbSticks.Left;
    }
}
