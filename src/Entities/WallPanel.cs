/*
 * Keeps every child wall mesh glowing in a default colour. When TriggerAlert is called, it
 * switches all of them to an alert colour with random scrolling for two seconds, then restores the
 * default. The emission settings live on each renderer's second material.
 */
using System.Collections;
using UnityEngine;

namespace Entities
{
    public class WallPanel : MonoBehaviour
    {
        private MeshRenderer[] _meshRenderers;
        private static readonly int ScrollSpeed = Shader.PropertyToID("_ScrollSpeed");
        private static readonly int EmitRate = Shader.PropertyToID("_EmitRate");
        private static readonly int EmitColour = Shader.PropertyToID("_BackgroundEmitColour");

        [SerializeField] private float _maxScrollSpeed;
        [SerializeField] private float _minScrollSpeed;
        [SerializeField] Color _defaultColour;
        
        void Awake()
        {
            

        }

        // Start is called before the first frame update
        void Start()
        {
            // The renderers are gathered in Start, so TriggerAlert relies on Start having already
            // run.
            _meshRenderers = transform.GetComponentsInChildren<MeshRenderer>();

            foreach(var meshRenderer in _meshRenderers)
            {
               meshRenderer.materials[1].SetFloat(EmitRate, 1);
               meshRenderer.materials[1].SetColor(EmitColour, _defaultColour);
            }
            
        }

        public void TriggerAlert(Color alertColour)
        {
            // Each call starts its own coroutine, so overlapping alerts run independently. An
            // earlier alert's two-second restore can therefore land during a later alert.
            StartCoroutine(TimedAlertChange(alertColour));
        }
        
        IEnumerator TimedAlertChange(Color alertColour)
        {
            foreach (var meshRenderer in _meshRenderers)
            {
                var randomScroll = Random.Range(-2f, 2f);
                meshRenderer.materials[1].SetFloat(ScrollSpeed, randomScroll);
                meshRenderer.materials[1].SetColor(EmitColour, alertColour);
            }

            // The wait uses real time, so the two seconds pass even when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(2);
            
            foreach (var meshRenderer in _meshRenderers)
            {
                meshRenderer.materials[1].SetFloat(ScrollSpeed, Random.Range(_minScrollSpeed, _maxScrollSpeed));
                meshRenderer.materials[1].SetColor(EmitColour, _defaultColour);
            }

            yield return null;
        }
    }
}
