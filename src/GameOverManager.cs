/*
 * Plays the Nooo clip once where this object sits when the scene starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverManager : MonoBehaviour
{

    public AudioClip Nooo;

    public void Start()
    {
        AudioSource.PlayClipAtPoint(Nooo, transform.position);
    }
}
