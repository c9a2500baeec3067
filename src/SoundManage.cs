using UnityEngine;

/// <summary>
/// Background music: PlayBGM plays Sound/BGM{index} through one AudioSource, and nothing when the clip is
/// missing.
/// </summary>
public static class SoundManage
{
    private static AudioSource source;

    public static void PlayBGM(int index)
    {
        AudioClip clip = Resources.Load("Sound/BGM" + index.ToString(), typeof(AudioClip)) as AudioClip;
        if (clip)
        {
            if (!source)
                source = new GameObject("SoundManage").AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = true;
            source.Play();
        }
    }
}
