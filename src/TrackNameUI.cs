/*
 * Every frame, shows the name of bgmSource's current clip.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrackNameUI : MonoBehaviour
{
    public Text myText;
    public AudioSource bgmSource;
    void Update()
    {
        myText.text = bgmSource.clip.name;
    }
}
