/*
 * Inspector-assigned data for one avatar: name, pictures, beast, room, camera height, intro sound.
 */
using UnityEngine;

public class PlayerAvatar : MonoBehaviour
{
    public string Name;
    public Sprite LargePicture;
    public Sprite MediumPicture;
    public Sprite SmallPicture;
    public GameObject Beast;
    public GameObject Room;
    public float BeastCamHeight;
    public AudioClip IntroSFX;
}
