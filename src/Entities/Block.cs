/*
 * Lights the emissive second material of every child mesh while the player is inside this object's
 * sphere trigger, and turns it off when the player leaves. The glow brightens as the player nears
 * the centre, starting from 0 at the trigger radius captured in Awake.
 */
using Extensions;
using UnityEngine;

namespace Entities
{
    public class Block : MonoBehaviour
    {
        private MeshRenderer[] _meshRenderers;
        private static readonly int EmitRate = Shader.PropertyToID("_EmitRate");
        
        private float _maxRemap;

        void Awake()
        {
            // Each renderer needs at least two materials, because slot 1 holds the emission
            // shader.
            _meshRenderers = transform.GetComponentsInChildren<MeshRenderer>();

            foreach(var meshRenderer in _meshRenderers)
            {
               meshRenderer.materials[1].SetFloat(EmitRate, 0);
            }

            TryGetComponent<SphereCollider>(out var sphereCollider);
            // Needs a SphereCollider on this object, and its radius is the distance where the glow
            // is 0.
            _maxRemap = sphereCollider.radius;
        }

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }

        // Note that this isn't a proper ease-out - it's actually linear
        private void OnTriggerStay(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                float collisionRange = Vector3.Distance(other.transform.position, transform.position);
                
                foreach (var meshRenderer in _meshRenderers)
                {
                    // Example: with radius 5 and the player 3.5 away, (3.5-5)/(2-5) gives 0.5.
                    // Players closer than 2 give values above 1.
                    meshRenderer.materials[1].SetFloat(EmitRate, collisionRange.Remap(_maxRemap, 2f, 0f, 1f));
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                foreach (var meshRenderer in _meshRenderers)
                {
                    meshRenderer.materials[1].SetFloat(EmitRate, 0);
                }
            }
        }
    }
}
