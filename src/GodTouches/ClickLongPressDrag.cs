using UnityEngine;

namespace GodTouches
{
    /// <summary>
    /// 長押し(0.5秒)したらこのオブジェクトを離すまでドラッグする
    /// </summary>
    public class ClickLongPressDrag : MonoBehaviour
    {
        /// <summary>
        /// True from the long press to the release.
        /// </summary>
        public bool IsRunning { get; private set; }

        private const float LongPressTime = 0.5f;

        private float pressTime;
        private bool isPressing;

        // Update is called once per frame
        void Update()
        {
            GodPhase phase = GodTouch.GetPhase();
            switch (phase)
            {
                case GodPhase.Began:
                    isPressing = true;
                    pressTime = 0f;
                    break;
                case GodPhase.Moved:
                    if (!isPressing) break;
                    // Reading the delta every frame keeps its base at the pointer.
                    Vector3 delta = GodTouch.GetDeltaPosition();
                    if (IsRunning)
                    {
                        transform.position += delta;
                    }
                    else if ((pressTime += Time.deltaTime) >= LongPressTime)
                    {
                        IsRunning = true;
                    }
                    break;
                case GodPhase.Ended:
                    isPressing = false;
                    IsRunning = false;
                    break;
            }
        }
    }
}
