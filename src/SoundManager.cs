/*
 * Plays looping background music on one AudioSource and effects on a second, both added to this
 * object in Awake, and copies the shared volume settings onto them every frame in Update. The
 * sources exist only after Awake, so no Play or Stop call may come before it.
 */
using UnityEngine;

/// <summary>
/// BGMと効果音を鳴らすクラス。キーはGlobalParamsのもので、ResourcesのSound/以下のAudioClip名。
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    /// <summary>
    /// 音量とミュート。変更は鳴っている音にもすぐ効く
    /// </summary>
    public class Volume
    {
        public float bgm = 0.8f;
        public bool mute = false;
    }

    public Volume volume = new Volume();

    AudioSource bgmSource;
    AudioSource seSource;

    void Awake()
    {
        bgmSource = gameObject.AddComponent<AudioSource>();
        bgmSource.loop = true;
        seSource = gameObject.AddComponent<AudioSource>();
        // Calling Update once here applies the volume and mute settings before the first frame, so
        // a sound played right away already has them.
        Update();
    }

    void Update()
    {
        // The bgm volume reaches only the BGM source; the effect source keeps its own volume and
        // follows only mute.
        bgmSource.volume = volume.bgm;
        bgmSource.mute = volume.mute;
        seSource.mute = volume.mute;
    }

    /// <summary>
    /// BGMをループ再生する。同じBGMが鳴っていればそのまま
    /// </summary>
    public void PlayBgm(string key)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + key);
        if (bgmSource.isPlaying && bgmSource.clip == clip) return;
        bgmSource.clip = clip;
        bgmSource.Play();
    }

    public void StopBgm()
    {
        bgmSource.Stop();
    }

    /// <summary>
    /// 効果音を鳴らす。前の効果音は止まる
    /// </summary>
    public void PlaySe(string key)
    {
        seSource.clip = Resources.Load<AudioClip>("Sound/" + key);
        seSource.Play();
    }

    public void StopSe()
    {
        seSource.Stop();
    }
}
