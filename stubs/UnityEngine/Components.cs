// Stand-in for the Unity engine's rendering, UI and physics components: state only, nothing drawn
// or simulated beyond the trigger rule in Engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out var id))
            {
                Ids[name] = id = Ids.Count;
            }
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> _colours = new Dictionary<int, Color>();
        internal MeshRenderer Owner;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            _floats = new Dictionary<int, float>(source._floats);
            _colours = new Dictionary<int, Color>(source._colours);
        }

        public void SetFloat(int nameID, float value) => _floats[nameID] = value;
        public float GetFloat(int nameID) => _floats.GetValueOrDefault(nameID);
        public void SetColor(int nameID, Color value) => _colours[nameID] = value;
        public Color GetColor(int nameID) => _colours.GetValueOrDefault(nameID);
    }

    public class MeshRenderer : Component
    {
        private Material[] _materials = new Material[0];

        // Reading gives the renderer its own copy of each material it does not own yet, and
        // returns a copy of the array.
        public Material[] materials
        {
            get
            {
                for (var i = 0; i < _materials.Length; i++)
                {
                    if (_materials[i] != null && _materials[i].Owner != this)
                    {
                        _materials[i] = new Material(_materials[i]) { Owner = this };
                    }
                }
                return (Material[])_materials.Clone();
            }
            set => _materials = value;
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Sets the position at once; Unity's MovePosition moves the body during the next physics
        /// step instead.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }
}
