/*
 * Ends the game when the player walks into this trigger. Movement is frozen and select is switched
 * to quitting, then Update fades a canvas in over the scene, drains the master mixer volume and
 * fades in an ending message. The steps chain through flags, and the canvas fade sets _fadeAudio
 * and _canFadeInMessage when it completes. Every frame the message text is rebuilt from its
 * original wording plus the quit button names of whichever keyboard and gamepad are connected.
 */
using Managers;
using UnityEngine;
using UnityEngine.Audio;

namespace Entities
{
    public class NarrativeTrigger : MonoBehaviour
    {
        private GameplayManager _gameplayManager;
        [SerializeField] private CanvasGroup _fadeOutCanvas;
        [SerializeField] private AnimationCurve _fadeCurve;
        [SerializeField] private float _fadeSpeed;
        private bool _canFade;

        private bool _fadeAudio;
        [SerializeField] private AudioMixer _mixer;
        
        // used to track normalised precentage between 0 and 1
        private float _currentPosition;

        [SerializeField] private CanvasGroup _fadeInMessage;
        private TMPro.TextMeshProUGUI _endingText;
        private bool _canFadeInMessage;
        private float _currentFadeInPosition;
        private string _endBase;
        
        private void Awake()
        {
            GameObject.FindWithTag("Manager").TryGetComponent<GameplayManager>(out _gameplayManager);

            _endingText = _fadeInMessage.GetComponentInChildren<TMPro.TextMeshProUGUI>();

            // Kept so that Update can rebuild the text from this base each frame, instead of
            // appending prompts onto the previous frame's text.
            _endBase = _endingText.text;
        }

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            var keyboard = UnityEngine.InputSystem.Keyboard.current;
            var gamepad = UnityEngine.InputSystem.Gamepad.current;

            // With neither device connected, the text keeps whatever it last held.
            if(keyboard != null && gamepad != null) // both are present
            {
                _endingText.text = _endBase + " " + keyboard.spaceKey.displayName + " or " + gamepad.buttonSouth.displayName + " to quit.";
            }else if(keyboard == null && gamepad != null) // only gamepad
            {
                _endingText.text = _endBase + " " + gamepad.buttonSouth.displayName + " to quit.";
            }else if(keyboard != null && gamepad == null) // only keyboard
            {
                _endingText.text = _endBase + " " + keyboard.spaceKey.displayName + " to quit.";
            }
            
            if (_canFade)
            {
                if (_currentPosition < 1f)
                {

                    _currentPosition += Time.deltaTime * _fadeSpeed;
                    _fadeOutCanvas.alpha = _fadeCurve.Evaluate(_currentPosition);
                }
                else if (_currentPosition >= 1f)
                {
                    _fadeAudio = true;
                    _canFade = false;
                    // Reset to 0 because the audio fade below reuses _currentPosition as the mixer
                    // value, which starts at 0 and falls.
                    _currentPosition = 0;
                    _canFadeInMessage = true;
                }
                
            }
            
            // The fade audio to slience overrides the dimming of the screen
            if (_fadeAudio)
            {
                if (_currentPosition > -80f)
                {
                    // Falls five times faster than the canvas fade. With _fadeSpeed 0.5 it drops
                    // 2.5 per second, so it takes 32 seconds to pass -80.
                    _currentPosition -= Time.deltaTime * (_fadeSpeed * 5f);
                    // "MasterVolume" must be an exposed parameter on the assigned mixer.
                    _mixer.SetFloat("MasterVolume", _currentPosition);
                }
                else if(_currentPosition < -80f)
                {
                    _fadeAudio = false;
                    _currentPosition = 0f;
                }
            }

            if (_canFadeInMessage)
            {
                // Uses its own position field, so the message fades in alongside the audio fade
                // rather than after it.
                if (_currentFadeInPosition <= 1f)
                {
                    _currentFadeInPosition += Time.deltaTime * _fadeSpeed;
                    _fadeInMessage.alpha = _fadeCurve.Evaluate(_currentFadeInPosition);
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                var player = other.GetComponent<Player>();
                player.DisableMoving();
                player.EnableSelectToFinish();
                _canFade = true;
            }
        }
    }
}
