using UnityEngine;

/// <summary>
/// Keeps its object alive across level loads.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
    protected void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
