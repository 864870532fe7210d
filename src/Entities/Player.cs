/*
 * Drives the player from a move input action, moving the rigidbody across the XZ plane and turning
 * the butterfly model to face the stick direction. Movement stays locked until the first Select,
 * which also starts the start-screen fade in UiManager. NarrativeTrigger later locks movement
 * again and makes Select quit.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Managers;

namespace Entities
{
    public class Player : MonoBehaviour
    {
        [SerializeField] private InputActionReference _moveAction;
        [SerializeField] private float _playerSpeed = 2f;
        private Rigidbody _rb;

        private bool _canActivateNode;

        private bool _isMoving;
        private Vector2 _stickPosition;

        [SerializeField] private Transform _butterfly;

        private bool _canMove;

        private bool _selectToStart = true;

        private bool _selectToFinish;

        private void Awake()
        {
            TryGetComponent<Rigidbody>(out _rb);
            
            // Started and canceled only toggle _isMoving, and FixedUpdate reads the current stick
            // value itself on each physics step.
            _moveAction.action.started += context =>
            {
                _isMoving = true;
            };
            
            _moveAction.action.canceled += context =>
            {
                _isMoving = false;
            };

            DisableMoving();
        }
        private void FixedUpdate()
        { 
            if (_isMoving && _canMove)
            {
                Move(_moveAction.action.ReadValue<Vector2>());
                
            }
        }
        
        private void Move(Vector2 stick)
        {
            
            // the butterfly rotation is simply set to point in the direction of its movement
            var look = Mathf.Atan2(stick.x, stick.y) * Mathf.Rad2Deg;
            // Atan2(x, y) gives yaw measured from +Z toward +X, so stick (1, 0) gives 90 degrees
            // and faces +X, while (0, -1) gives 180.
            _butterfly.rotation = Quaternion.Euler(new Vector3(0, look, 0));
            stick *= _playerSpeed;
            stick *= Time.deltaTime; // this technically is frame dependent
            
            // Stick Y maps to world Z, and the current height is kept unchanged.
            var newVector = new Vector3(transform.position.x + stick.x, transform.position.y,transform.position.z + stick.y);
            
            _rb.MovePosition(newVector);
        }
        
        // quits
        public void Exit(InputAction.CallbackContext context)
        {
            Application.Quit();
        }

        public void Select(InputAction.CallbackContext context)
        {
            // The first press only starts play. Both checks run in the same call, so that press
            // would also quit if finishing were already enabled.
            if (_selectToStart)
            {
                GameObject.FindWithTag("Manager").GetComponent<UiManager>().CanFadeOut();
                _selectToStart = false;
                _canMove = true;
            }

            if (_selectToFinish)
            {
                Application.Quit();
            }
        }

        public void DisableMoving()
        {
            _canMove = false;
        }

        public void EnableSelectToFinish()
        {
            _selectToFinish = true;
        }
    }
}
