using UnityEngine;

/// <summary>
/// Swaps which of two objects is active when the player enters. Both fields must be assigned.
/// </summary>
public class AudioTrigger : MonoBehaviour
{
    [SerializeField] private GameObject _toActivate;
    [SerializeField] private GameObject _toDeactivate;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _toActivate.SetActive(true);
            _toDeactivate.SetActive(false);
        }
    }
}
