// Stand-in for hinput: gamepads that keep the vibration asked of them; no device is driven.
public class hGamepad
{
    public float leftVibration;
    public float rightVibration;

    public void Vibrate(float left, float right, float duration)
    {
        leftVibration = left;
        rightVibration = right;
    }

    public void StopVibration()
    {
        leftVibration = 0f;
        rightVibration = 0f;
    }
}

public static class hinput
{
    public static hGamepad[] gamepad = { new hGamepad(), new hGamepad(), new hGamepad(), new hGamepad() };
}
