// Stand-in for the Joystick Pack: an on-screen stick whose axes come from its touch input, which a
// host sets.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    private Vector2 input = Vector2.zero;

    public float Horizontal { get { return input.x; } }
    public float Vertical { get { return input.y; } }

    public void SetInput(float x, float y)
    {
        input = new Vector2(x, y);
        if (input.magnitude > 1f)
        {
            input = input.normalized;
        }
    }
}
