/*
 * Holds references to the parts of one spawned player rig so PlayerSpawner can configure them.
 */
using UnityEngine;

public class PlayerSetup : MonoBehaviour
{
    public Camera playerCam;
    public AudioListener playerAudioListener;
    public SimpleController playerController;
    public Canvas playerCanvas;
    public EnableAudioSources playerAudioEnabler;
    public SphereCollider triggerCollider;
}
