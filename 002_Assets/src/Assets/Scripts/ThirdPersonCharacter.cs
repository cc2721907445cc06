/*
 * Moves a character from a world-space direction. Move turns the direction into local turn and
 * forward amounts, rotates the transform further and sends the planar speed to the animator's Move
 * parameter. OnAnimatorMove turns the animation's root motion into Rigidbody velocity and keeps
 * the vertical speed. Animal drives it through Move and removes its physics through Kill on death.
 */
using System;
using UnityEngine;

namespace Survival{
    public class ThirdPersonCharacter : MonoBehaviour
    {
        /// <summary>
        /// Found among children in Start, so it is null until Start has run.
        /// </summary>
        public NavMeshAgent agent { get; private set; }

        [SerializeField] float m_MovingTurnSpeed = 360;
        [SerializeField] float m_StationaryTurnSpeed = 180;
        [SerializeField] [Range(1f, 4f)] float m_GravityMultiplier = 2f; 
        [SerializeField] float m_MoveSpeedMultiplier = 1f;                 
        [SerializeField] float m_AnimSpeedMultiplier = 1f;                     
        [SerializeField] float m_GroundCheckDistance = 0.1f;
        
        Rigidbody m_Rigidbody;
        Animator m_Animator;
        bool m_IsGrounded;
        /// <summary>
        /// Ground-check distance as configured, restored when falling after HandleAirborneMovement
        /// shortened it.
        /// </summary>
        float m_OrigGroundCheckDistance;
        const float k_Half = 0.5f;
        float m_TurnAmount;
        float m_ForwardAmount;
        float m_MoveAmount;
        Vector3 m_GroundNormal;
        float m_CapsuleHeight;
        Vector3 m_CapsuleCenter;
        CapsuleCollider m_Capsule;

        /// <summary>
        /// Animator and Rigidbody are fetched in Awake, so they exist before any Start, including
        /// other components' Start.
        /// </summary>
        void Awake()
        {
            m_Animator = GetComponent<Animator>();
            m_Rigidbody = GetComponent<Rigidbody>();
        }


        void Start()
        {
            agent = GetComponentInChildren<NavMeshAgent>();
            m_Capsule = GetComponent<CapsuleCollider>();
            m_CapsuleHeight = m_Capsule.height;
            m_CapsuleCenter = m_Capsule.center;

            // All rotation axes are frozen, so physics cannot tip the body; turning comes only
            // from transform.Rotate.
            m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            m_OrigGroundCheckDistance = m_GroundCheckDistance;
        }

        /// <summary>
        /// Example: a move of (1,0,0) in local space gives turn = atan2(1,0) ≈ 1.57 rad, forward 0
        /// and move amount 1. The body turns in place while the animator blends toward moving.
        /// Inputs longer than 1 are normalized first.
        /// </summary>
        public void Move(Vector3 move, bool crouch, bool jump)
		{
            
            // convert the world relative moveInput vector into a local-relative
            // turn amount and forward amount required to head in the desired
            // direction.
            if (move.magnitude > 1f) move.Normalize();
            move = transform.InverseTransformDirection(move);
            CheckGroundStatus();
            move = Vector3.ProjectOnPlane(move, m_GroundNormal);
            m_TurnAmount = Mathf.Atan2(move.x, move.z);
            m_ForwardAmount = move.z;
            m_MoveAmount = Mathf.Sqrt(move.x * move.x + move.z * move.z);

            ApplyExtraTurnRotation();

            UpdateAnimator(move);
        }


        void UpdateAnimator(Vector3 move)
        {
            // update the animator parameters
            m_Animator.SetFloat("Move", m_MoveAmount, 0.1f, Time.deltaTime);
        }
        
        /// <summary>
        /// With multiplier 2 this adds one extra gravity's worth of force. The ground check shrinks
        /// to 0.01 while rising and returns to the original distance once falling.
        /// </summary>
        void HandleAirborneMovement()
        {
            // apply extra gravity from multiplier:
            Vector3 extraGravityForce = (Physics.gravity * m_GravityMultiplier) - Physics.gravity;
            m_Rigidbody.AddForce(extraGravityForce);

            m_GroundCheckDistance = m_Rigidbody.velocity.y < 0 ? m_OrigGroundCheckDistance : 0.01f;
        }


        /// <summary>
        /// Turn speed blends from stationary to moving by forward amount, which Lerp clamps to 0–1.
        /// Example: turn 1.57 at forward 0 gives 180 deg/s, so about 5.7 degrees per 0.02 s frame.
        /// </summary>
        void ApplyExtraTurnRotation()
        {
            // help the character turn faster (this is in addition to root rotation in the animation)
            float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
            transform.Rotate(0, m_TurnAmount * turnSpeed * Time.deltaTime, 0);
        }

        

        /// <summary>
        /// Root-motion displacement divided by deltaTime becomes the horizontal velocity. The
        /// deltaTime &gt; 0 guard avoids dividing by zero when time is paused.
        /// </summary>
        public void OnAnimatorMove()
        {
            if (m_IsGrounded && Time.deltaTime > 0)
            {
                Vector3 v = (m_Animator.deltaPosition * m_MoveSpeedMultiplier) / Time.deltaTime;

                // we preserve the existing y part of the current velocity.
                v.y = m_Rigidbody.velocity.y;
                m_Rigidbody.velocity = v;
            }
        }


        /// <summary>
        /// Always reports grounded, so OnAnimatorMove applies root motion whenever deltaTime is
        /// positive.
        /// </summary>
        void CheckGroundStatus()
        {
            m_IsGrounded = true;
        }

        /// <summary>
        /// Removes the navigation agent, rigidbody, collider and this component. Unity carries out
        /// these destroys at the end of the frame, and the GameObject itself stays.
        /// </summary>
        public void Kill(){
            Destroy(this.agent);
            Destroy(this.m_Rigidbody);
            Destroy(this.m_Capsule);
            Destroy(this);
        }
    }
}
