// Stand-in for SharpDX.XInput (a game pad): only what this program calls; the controller is never connected.
using System;

namespace SharpDX.XInput
{
    [Flags]
    public enum GamepadButtonFlags : ushort { None = 0, DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, A = 0x1000, X = 0x4000, Y = 0x8000 }
    [Flags]
    public enum KeyStrokeFlags : short { None = 0, KeyDown = 1 }
    public enum GamepadKeyCode : short { None, LeftShoulder, RightShoulder }
    public enum DeviceQueryType { Any, Gamepad }

    public partial struct Gamepad
    {
        public GamepadButtonFlags Buttons;
        public short LeftThumbX, LeftThumbY, RightThumbX, RightThumbY;
    }

    public partial struct State { public Gamepad Gamepad; }
    public partial struct Keystroke { public GamepadKeyCode VirtualKey; public KeyStrokeFlags Flags; }
    public partial struct Vibration { public ushort LeftMotorSpeed, RightMotorSpeed; }

    public partial class Controller
    {
        public bool IsConnected => false;
        public bool GetState(out State state) { state = default; return false; }
        public int GetKeystroke(DeviceQueryType deviceQueryType, out Keystroke keystroke) { keystroke = default; return 0; }
        public int SetVibration(Vibration vibration) => 0;
    }
}
