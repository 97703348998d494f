using UnityEngine;

/// <summary>
/// Switches on the audio sources under this object; the player setup prefab keeps them off, so only a player whose
/// enabler stays on is heard.
/// </summary>
public class EnableAudioSources : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        foreach (AudioSource source in GetComponentsInChildren<AudioSource>())
        {
            source.enabled = true;
        }
    }
}
