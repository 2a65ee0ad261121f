/*
 * Plays one of this object's AudioSources and moves to another random track when it stops, with a
 * music on/off setting stored in PlayerPrefs mapped to volume 0.3 or 0. Start and every toggle go
 * through UpdateMusicControl, which reads the setting, swaps the button sprite and calls
 * PlayMusic. Update reapplies the volume each frame and, with several tracks, calls PlayNext;
 * randStart holds the current track's index.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicPlayer : MonoBehaviour
{
    public Image MusicButton;
    public Sprite MusicOnSprite;
    public Sprite MusicOffSprite;
    AudioSource[] music;
    int randStart;
    int rand;
    string musicControl;
    float musicVolume;

	void Start ()
	{
	    music = GetComponents<AudioSource>();

	    UpdateMusicControl();
	}
	
	void Update ()
    {
	    music[rand].volume = musicVolume;

        if (music.Length > 1)
        {
            PlayNext();
        }
        else
        {
            // only one track
        }
	}

    void PlayMusic()
    {
        if (music.Length > 1)
        {
            // The starting track is chosen at random when there are several; a toggle keeps the one playing.
            rand = music[randStart].isPlaying ? randStart : Random.Range(0, music.Length);
        }
        else
        {
            rand = 0;
        }

        // Skipping a playing track keeps a toggle from restarting it.
        if (!music[rand].isPlaying)
        {
            music[rand].volume = musicVolume;
            music[rand].Play();
        }

        randStart = rand;
    }

    void PlayNext()
    {
        // A new track starts only after the current one stops; if the draw repeats the current
        // index, nothing plays this frame and the next Update draws again.
        if (!music[randStart].isPlaying)
        {
            int randomNum = Random.Range(0, music.Length);
            if (randomNum == randStart)
            {
                randomNum = Random.Range(0, music.Length);
            }
            else
            {
                music[randomNum].volume = musicVolume;
                music[randomNum].Play();
                randStart = randomNum;
            }
        }
    }

    public void PlayControl()
    {
        // The flipped value is stored, then UpdateMusicControl rereads it, so PlayerPrefs decides
        // the final volume.
        if (musicControl == "On")
        {
            PlayerPrefs.SetString("Music", "Off");
            musicVolume = 0;
        }
        else
        {
            PlayerPrefs.SetString("Music", "On");
            musicVolume = 0.3f;
        }

        UpdateMusicControl();
    }

    void UpdateMusicControl()
    {
        musicControl = PlayerPrefs.GetString("Music", "On");
        if (musicControl == "On")
        {
            musicVolume = 0.3f;
            // While music is on, the button shows MusicOffSprite, and the reverse.
            if (MusicButton != null)
                MusicButton.sprite = MusicOffSprite;
        }
        else
        {
            musicVolume = 0;
            if (MusicButton != null)
                MusicButton.sprite = MusicOnSprite;
        }

        PlayMusic();
    }
}
