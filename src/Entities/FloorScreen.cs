using System.Collections;
using System.Collections.Generic;
using Managers;
using UnityEngine;

namespace Entities
{
    /// <summary>
    /// Floor screen that takes its material from GameplayManager. It glows when the player enters
    /// and fades out once the player has been away for _fadeWaitTime seconds. Permanent activation
    /// stops the running fade and any new one.
    /// </summary>
    public class FloorScreen : MonoBehaviour
    {
        private MeshRenderer _meshRenderer;
        private static readonly int EmitRate = Shader.PropertyToID("_EmitRate");
        [SerializeField] private float _fadeWaitTime = 2.0f;
        [SerializeField] private AnimationCurve _emitRateCurve;
        [SerializeField] private float _fadeSpeed;
        
        // used to track normalised precentage between 0 and 1
        private float _currentPosition;
        
        private bool _narrativeActivated;

        private float _timeUntilFading;
        
        private bool _playerHasEntered;

        [SerializeField] bool _isSmallScreen;

        void Awake()
        {
            TryGetComponent<MeshRenderer>(out _meshRenderer);
            
            // Needs an object tagged Manager that carries a GameplayManager. The picked material
            // replaces slot 1.
            var material = GameObject.FindWithTag("Manager").GetComponent<GameplayManager>().GetRandomMaterial(_isSmallScreen);
            // The materials array is a copy, so it is edited and then assigned back. Writing into
            // it alone would not change the renderer.
            var materials = _meshRenderer.materials;
            materials[1] = material;
            _meshRenderer.materials = materials;
            
            // Starts dark until the player arrives.
            _meshRenderer.materials[1].SetFloat(EmitRate, 0);

            _timeUntilFading = _fadeWaitTime;
        }

        // Update is called once per frame
        void Update()
        {
            if (_playerHasEntered)
            {
                ProgressFadeTime();
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                if(! _narrativeActivated)
                {
                    _playerHasEntered = true;
                    // A countdown that ran out on an earlier visit starts again.
                    _timeUntilFading = _fadeWaitTime;
                    // The running fade is stopped. Fades share _currentPosition, so each fade
                    // continues from wherever the previous one stopped.
                    StopAllCoroutines();
                    StartCoroutine(FadeScreen(true));
                }

                
            }
        }

        private void OnTriggerStay(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                if(! _narrativeActivated)
                {
                    // Staying inside keeps resetting the countdown, so the fade-out begins
                    // _fadeWaitTime seconds after the last stay.
                    _timeUntilFading = _fadeWaitTime;
                }

                
            }
        }

        IEnumerator FadeScreen(bool fadeIn)
        {
            if (fadeIn)
            {
                // normalise current position within bounds
                while (_currentPosition < 1f)
                {
                    _currentPosition += Time.deltaTime * _fadeSpeed;
                    _meshRenderer.materials[1].SetFloat(EmitRate, _emitRateCurve.Evaluate(_currentPosition));
                    yield return null;
                }

                // The last step overshoots 1, so the position is snapped back into range.
                _currentPosition = 1f;
            }
            else
            {
                while (_currentPosition > 0f)
                {
                    _currentPosition -= Time.deltaTime * _fadeSpeed;
                    _meshRenderer.materials[1].SetFloat(EmitRate, _emitRateCurve.Evaluate(_currentPosition));
                    yield return null;
                }

                _currentPosition = 0;

            }
        }

        // permanently makes the screen emission _EmitRate = 1;
        public void PermaActivateScreen()
        {
            _meshRenderer.materials[1].SetFloat(EmitRate, 1);
            // Stops the running fade and countdown, and stops entering and staying from starting
            // them again.
            StopAllCoroutines();
            _playerHasEntered = false;
            _narrativeActivated = true;
        }

        private void ProgressFadeTime()
        {
            _timeUntilFading -= Time.deltaTime;
            if (_timeUntilFading <= 0)
            {
                // Cleared so the fade-out coroutine starts once rather than every frame.
                _playerHasEntered = false;
                StopAllCoroutines();
                StartCoroutine(FadeScreen(false));

            }
        }
    }
}
