// Stand-in for SharpDX.DirectInput (a game-pad device, which no registry here serves).
// No device is attached to the machines this builds on, so GetDevices lists none.
namespace SharpDX.DirectInput;

public enum DeviceType
{
    Gamepad,
    Joystick
}

public enum DeviceEnumerationFlags
{
    AllDevices
}

public class DeviceInstance
{
    public Guid InstanceGuid { get; set; }
}

public class DirectInput
{
    public IList<DeviceInstance> GetDevices(DeviceType deviceType, DeviceEnumerationFlags flags)
    {
        return new List<DeviceInstance>();
    }
}

public class JoystickProperties
{
    public int BufferSize { get; set; }
}

public class JoystickState
{
    public bool[] Buttons { get; } = new bool[128];
    public int[] PointOfViewControllers { get; } = { -1, -1, -1, -1 };
    public int X { get; set; } = 32767;
    public int Y { get; set; } = 32767;
}

/// <summary>
/// A device at rest: no button is pressed and both axes stand at the centre.
/// </summary>
public class Joystick
{
    public Joystick(DirectInput directInput, Guid instanceGuid)
    {
    }

    public JoystickProperties Properties { get; } = new();

    public void Acquire()
    {
    }

    public JoystickState GetCurrentState()
    {
        return new JoystickState();
    }
}
