/*
 * Drags a Transform with the first touch or mouse, via GodTouch, and puts it back where it was on
 * release. Nothing is done while ClickLongPressDrag is running.
 */
using UnityEngine;

namespace GodTouches
{
    public class Demo : MonoBehaviour
    {
        public Transform Move;
        public ClickLongPressDrag ClickLongPressDrag;

        private Vector3 startPos;

        // Use this for initialization
        void Start()
        {
            startPos = Move.position;
        }

        // Update is called once per frame
        void Update()
        {
            if (ClickLongPressDrag.IsRunning)
            {
                return;
            }

            GodPhase phase = GodTouch.GetPhase();
            switch (phase)
            {
                case GodPhase.Began:
                    // Saves the spot the object returns to when the touch ends.
                    startPos = Move.position;
                    break;
                case GodPhase.Moved:
                    // Screen coordinates from GetPosition are written straight into the world
                    // position.
                    Move.position = GodTouch.GetPosition();
                    break;
                case GodPhase.Ended:
                    Move.position = startPos;
                    break;
            }
        }
    }
}
