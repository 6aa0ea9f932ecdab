using UnityEngine;

public static class GodTouch
{
    static readonly bool IsAndroid = Application.platform == RuntimePlatform.Android;
    static readonly bool IsIOS = Application.platform == RuntimePlatform.IPhonePlayer;
    /// <summary>
    /// Every platform other than Android and iOS, standalone included, uses the mouse path.
    /// </summary>
    static readonly bool IsEditor = !IsAndroid && !IsIOS;

    static Vector3 prebPosition;


    /// <summary>
    /// Get the current phase of a touch or click.
    /// </summary>
    public static GodPhase GetPhase()
    {
        if (IsEditor)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Resets the delta base on press, so GetDeltaPosition returns zero on the first
                // frame.
                prebPosition = Input.mousePosition;
                return GodPhase.Began;
            }
            else if (Input.GetMouseButton(0))
            {
                // GetMouseButton is false on the release frame, so the Ended branch is reached
                // then.
                return GodPhase.Moved;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                return GodPhase.Ended;
            }
        }
        else
        {
            if (Input.touchCount > 0)
            {
                // Only the first touch counts. Each TouchPhase value has the GodPhase of the same
                // number and name.
                return (GodPhase)Input.GetTouch(0).phase;
            }
        }

        return GodPhase.None;
    }


    /// <summary>
    /// Get the current position of a touch or click.
    /// </summary>
    public static Vector3 GetPosition()
    {
        if (IsEditor)
        {
            // In the mouse path a position is only returned while the button is down or just
            // released. Otherwise it is Vector3.zero.
            GodPhase phase = GetPhase();
            if (phase != GodPhase.None)
            {
                return Input.mousePosition;
            }
        }
        else
        {
            if (Input.touchCount > 0)
            {
                return Input.GetTouch(0).position;
            }
        }

        return Vector3.zero;
    }


    /// <summary>
    /// Get the current delta position (Vector3) of a touch or click.
    /// </summary>
    public static Vector3 GetDeltaPosition()
    {
        if (IsEditor)
        {
            GodPhase phase = GetPhase();
            if (phase != GodPhase.None)
            {
                Vector3 newPosition = Input.mousePosition;
                Vector3 deltaPosition = newPosition - prebPosition;
                prebPosition = newPosition;

                return deltaPosition;
            }
        }
        else
        {
            if (Input.touchCount > 0)
            {
                return Input.GetTouch(0).deltaPosition;
            }
        }

        return Vector3.zero;
    }
}

