// Stand-in for the XInputDotNetPure gamepad library (Xbox pads through Windows' XInput): the pads' state as the
// host sets it. GamePad.SetState is this stand-in's own, for the host to plug a pad in and press its controls.
namespace XInputDotNetPure;

public enum PlayerIndex { One, Two, Three, Four }

public enum ButtonState { Released, Pressed }

public struct GamePadButtons
{
    public ButtonState A, B;
}

public struct GamePadTriggers
{
    public float Left, Right;
}

public struct GamePadThumbSticks
{
    public StickValue Left;

    public struct StickValue
    {
        public float X, Y;
    }
}

public struct GamePadState
{
    public bool IsConnected;
    public GamePadButtons Buttons;
    public GamePadTriggers Triggers;
    public GamePadThumbSticks ThumbSticks;
}

public static class GamePad
{
    static readonly GamePadState[] states = new GamePadState[4];

    public static GamePadState GetState(PlayerIndex playerIndex) => states[(int)playerIndex];

    public static void SetState(PlayerIndex playerIndex, GamePadState state) => states[(int)playerIndex] = state;
}
