/*
 * Runs the start screen. Until play begins, it rewrites the prompt every frame with the play
 * button names of the connected keyboard and gamepad. Once Player's first Select calls CanFadeOut,
 * it drives the start canvas alpha along the fade curve instead, and the prompt text stops
 * updating.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Managers
{
    public class UiManager : MonoBehaviour
    {

        [SerializeField] private CanvasGroup _startCanvas;
        [SerializeField] private float _fadeSpeed = 2f;

        private bool _canFadeOut;
        
        [SerializeField] private AnimationCurve _fadeCurve;
        
        // used to track normalised precentage between 0 and 1
        private float _currentPosition;

        private TextMeshProUGUI _startText;

        // Start is called before the first frame update
        void Start()
        {
            _startText = _startCanvas.GetComponentInChildren<TextMeshProUGUI>();
        }

        // Update is called once per frame
        void Update()
        {
            if (_canFadeOut)
            {
                // Position rises by _fadeSpeed per second, so the default speed of 2 finishes the
                // curve in half a second, after which alpha stays at its last evaluated value.
                if (_currentPosition < 1f)
                {

                    _currentPosition += Time.deltaTime * _fadeSpeed;
                    _startCanvas.alpha = _fadeCurve.Evaluate(_currentPosition);
                }
                
            }
            else{
                var keyboard = Keyboard.current;
                var gamepad = Gamepad.current;

                // With no keyboard or gamepad, the prompt keeps its previous text.
                if(keyboard != null && gamepad != null) // both are present
                {
                    _startText.text = "Press " + keyboard.spaceKey.displayName + " or " + gamepad.buttonSouth.displayName + " to play.";
                }else if(keyboard == null && gamepad != null) // only gamepad
                {
                    _startText.text = "Press " + gamepad.buttonSouth.displayName + " to play.";
                }else if(keyboard != null && gamepad == null) // only keyboard
                {
                    _startText.text = "Press " + keyboard.spaceKey.displayName + " to play.";
                }
            }

        }

        public void CanFadeOut()
        {
            _canFadeOut = true;
        }
    }
}
