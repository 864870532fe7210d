/*
 * Hands out screen materials for floor and wall screens. It mostly returns a placeholder empty
 * material and only every so often a random one from the list for that size. Small and large
 * screens keep separate countdowns, which Awake resets from the inspector counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Managers
{
    public class GameplayManager : MonoBehaviour
    {
        private UiManager _uiManager;
        [SerializeField] private Material _emptyLargeScreenMaterial;
        [SerializeField] private List<Material> _largeScreenMaterials;
        [SerializeField] private Material _emptySmallScreenMaterial;
        [SerializeField] private List<Material> _smallScreenMaterials;

        private int _smallTillNextNonEmpty = 10;
        private bool _smallWasLastNotEmpty;
        [SerializeField] private int _smallEmptyCounter;
        
        
        private int _largeTillNextNonEmpty = 5;
        private bool _largeWasLastNotEmpty;
        [SerializeField] private int _largeEmptyCounter;

        private void Awake()
        {
            TryGetComponent<UiManager>(out _uiManager);
            // These overwrite the field initialisers, so the inspector values set the spacing.
            _smallTillNextNonEmpty = _smallEmptyCounter;
            _largeTillNextNonEmpty = _largeEmptyCounter;
        }

        private Material GetEmptyMaterial(bool forSmall)
        {
            return forSmall ? _emptySmallScreenMaterial : _emptyLargeScreenMaterial;
        }

        public Material GetRandomMaterial(bool forSmall)
        {
            if (forSmall)
            {
                // With counter N the pattern is N empties and then one random material, repeating.
                // N = 2 gives empty, empty, random, empty, empty, random, and N = 0 always gives
                // random.
                if (_smallTillNextNonEmpty == 0)
                {
                    _smallTillNextNonEmpty = _smallEmptyCounter;
                    return _smallScreenMaterials[UnityEngine.Random.Range(0, _smallScreenMaterials.Count)];
                }

                // A negative count never reaches 0 here, so every later call returns the empty
                // material.
                _smallTillNextNonEmpty--;
                return GetEmptyMaterial(true);
            }
            else
            {
                if (_largeTillNextNonEmpty == 0)
                {
                    _largeTillNextNonEmpty = _largeEmptyCounter;
                    return _largeScreenMaterials[UnityEngine.Random.Range(0, _largeScreenMaterials.Count)];
                }

                _largeTillNextNonEmpty--;
                return GetEmptyMaterial(false);
            }
        }
    }
}
