/*
 * Holds the game's sound-effect sources and one background-music source, and lets other code start
 * or stop the music and mute either group. M_DataManager calls MuteControl when a mute-setting
 * event arrives.
 */
using NorvelixLibrary;
using UnityEngine;

public class M_SoundManager : MonoBehaviour
{
    private static M_SoundManager instance;
    public static M_SoundManager Instance { get => instance; set { } }

    public AudioSource block;
    public AudioSource click;
    public AudioSource gameOver;
    public AudioSource into;
    public AudioSource gain;
    public AudioSource flag;
    public AudioSource bomb;
    public AudioSource score;
    public AudioSource loading;

    public AudioSource BGM;

    /// <summary>
    /// A duplicate removes only its own component.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    public void BGMPlayControl(bool isPlay)
    {
        if (isPlay)
        {
            BGM.Play();
        }
        else if (!isPlay)
        {
            BGM.Stop();
        }
    }

    /// <summary>
    /// isBgm picks the group and isMute sets its mute flag: true affects only BGM, false affects
    /// the nine effect sources. For example, MuteControl(false, true) silences the effects while
    /// the music keeps playing.
    /// </summary>
    public void MuteControl(bool isBgm, bool isMute)
    {
        if (isMute)
        {
            if (isBgm)
            {
                BGM.mute = true;
            }
            if (!isBgm)
            {
                block.mute = true;
                click.mute = true;
                gameOver.mute = true;
                into.mute = true;
                gain.mute = true;
                flag.mute = true;
                bomb.mute = true;
                score.mute = true;
                loading.mute = true;
            }
        }
        else if (!isMute)
        {
            if (isBgm)
            {
                BGM.mute = false;
            }
            if (!isBgm)
            {
                block.mute = false;
                click.mute = false;
                gameOver.mute = false;
                into.mute = false;
                gain.mute = false;
                flag.mute = false;
                bomb.mute = false;
                score.mute = false;
                loading.mute = false;
            }
        }
    }
}
