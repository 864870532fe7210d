/*
 * Gives this screen's mesh a second material chosen by GameplayManager's empty-or-random rotation
 * and sets its emission to 0.
 */
using Managers;
using UnityEngine;
using UnityEngine.Serialization;

namespace Entities
{
    public class WallScreen : MonoBehaviour
    {

        private static readonly int EmitRate = Shader.PropertyToID("_EmitRate");
        [SerializeField] private bool _isSmall;

        void Awake()
        {
            TryGetComponent<MeshRenderer>(out var screen);
            var gameplayManager = GameObject.FindWithTag("Manager").GetComponent<GameplayManager>();
            
            // Renderer.materials returns a copy of the array, so the edited array must be assigned
            // back for the slot change to take effect.
            var materials = screen.materials;
            materials[1] = gameplayManager.GetRandomMaterial(_isSmall);
            materials[1].SetFloat(EmitRate, 0f);
            screen.materials = materials;
        }

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
