// Stand-in for the CN Controls touch joysticks: the host moves the stick as a finger would.
using UnityEngine;

public class CNAbstractController : MonoBehaviour
{
    Vector3 stick;

    // Fires every frame while the stick is off centre, with its position and the controller.
    public event System.Action<Vector3, CNAbstractController> ControllerMovedEvent;

    // Fires when the finger lets go of the stick.
    public event System.Action<CNAbstractController> FingerLiftedEvent;

    // The host's touch: a position in -1..1 on each axis; zero lets go.
    public void Touch(float x, float y)
    {
        if (x == 0 && y == 0 && stick != Vector3.zero && FingerLiftedEvent != null) FingerLiftedEvent(this);
        stick = new Vector3(x, y, 0);
    }

    public float GetAxis(string axisName) => axisName == "Horizontal" ? stick.x : axisName == "Vertical" ? stick.y : 0f;

    void Update()
    {
        if (stick != Vector3.zero && ControllerMovedEvent != null) ControllerMovedEvent(stick, this);
    }
}

public class CNJoystick : CNAbstractController { }
