/*
 * Swings a door open or shut around its joint. UseDoor only picks the next state and sets
 * isAction. FixedUpdate then eases the joint's Y angle toward ±90 or 0 with SmoothDamp until a
 * threshold snaps it to the end state and clears isAction. The opening side is chosen from where
 * the user stands, so the door swings away from them.
 */
using UnityEngine;

namespace Survival{
    public class Door : MonoBehaviour{

        public enum DoorState{
            Closed,
            Opened,
            Closing,
            Opening
        }

        /// <summary>
        /// Closed and Opened are rest states; Opening and Closing are animated by FixedUpdate.
        /// </summary>
        public DoorState state;
        public Transform joint;
        /// <summary>
        /// Signed Y angle of the joint in degrees; side holds the sign and SmoothDamp works on its
        /// absolute value.
        /// </summary>
        float angle;
        /// <summary>
        /// SmoothDamp velocity. It is never reset, so reversing mid-swing carries the current speed
        /// into the new direction.
        /// </summary>
        float angleChangeSpeed;
        /// <summary>
        /// True while the joint still has to move; FixedUpdate does nothing when it is false.
        /// </summary>
        bool isAction;
        /// <summary>
        /// +1 or -1, set only when opening from Closed, so reversing a closing door reopens it the
        /// same way.
        /// </summary>
        int side;

        void Start () 
        {
            side = 1;
            state = DoorState.Closed;
        }
        
        void FixedUpdate () 
        {
            if(isAction){
                switch (state)
                {
                    case DoorState.Closed:
                        isAction = false;
                        break;
                    case DoorState.Opened:
                        isAction = false;
                        break;
                    case DoorState.Opening:
                        // Smooth time is five physics steps, e.g. 0.1 s at a 0.02 s step; the
                        // result is re-signed so the door opens toward side.
                        angle = side * Mathf.SmoothDamp(Mathf.Abs(angle), 90, ref angleChangeSpeed, 5 * Time.fixedDeltaTime);
                        // Within 0.1 degree of 90 the angle snaps to exactly ±90 and the swing
                        // ends.
                        if(Mathf.Abs(angle) > 89.9f){
                            angle = side * 90;
                            state = DoorState.Opened;
                            isAction = false;
                        }
                        joint.localRotation = Quaternion.Euler(0, angle, 0);
                        break;
                    case DoorState.Closing:
                        angle = side * Mathf.SmoothDamp(Mathf.Abs(angle), 0, ref angleChangeSpeed, 5 * Time.fixedDeltaTime);
                        // Below 0.05 degrees the door snaps shut at 0 and stops updating.
                        if(Mathf.Abs(angle) < 0.05f){
                            angle = 0;
                            state = DoorState.Closed;
                            isAction = false;
                        }
                        joint.localRotation = Quaternion.Euler(0, angle, 0);
                        break;
                }
            }
        }

        /// <summary>
        /// Toggles the target state, and reverses a door that is still moving. personPos is only
        /// read when the door is closed.
        /// </summary>
        public void UseDoor(Vector3 personPos){
            switch (state)
            {
                case DoorState.Closed:
                    Vector3 relativePoint = joint.InverseTransformPoint(personPos);
                    // A person at local z > 0 gives side +1, so the door opens to +90; otherwise
                    // it opens to -90.
                    side = relativePoint.z > 0 ? 1 : -1;
                    state = DoorState.Opening;
                    break;
                case DoorState.Opened:
                    state = DoorState.Closing;
                    break;
                case DoorState.Opening:
                    state = DoorState.Closing;
                    break;
                case DoorState.Closing:
                    state = DoorState.Opening;
                    break;
            }
            isAction = true;
        }
    }
}
