/*
 * Plays the fuel-collect clip once on the audio source, on top of any clip already playing.
 */
using UnityEngine;

public class SoundsController : MonoBehaviour
{
    [SerializeField]
    private AudioSource _soundsPlayer;
    [SerializeField]
    private AudioClip _fuelCollectSound;

    public void FuelCollect()
    {
        _soundsPlayer.PlayOneShot(_fuelCollectSound);
    }
}
