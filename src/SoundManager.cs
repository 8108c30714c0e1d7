/*
 * Plays background music and sound effects on two AudioSources that Start adds to this GameObject,
 * so the other calls need Start to have run. Play calls on a disabled source return without
 * touching it, and a fade-out set by StopBgmWithFadeout runs frame by frame in Update.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
    AudioSource bgm;
    AudioSource se;
    bool isFadeout;

    void Start () {
        bgm = gameObject.AddComponent<AudioSource>();
        se  = gameObject.AddComponent<AudioSource>();
    }

    public void PlaySe(AudioClip clip, float volume = 1f) {
        if (!se.enabled) {
            return;
        }
        // One effect source, so each new effect cuts off the one still playing.
        se.Stop();
        se.clip   = clip;
        se.loop   = false;
        se.volume = volume;
        se.Play();
    }

    public void PlayBgm(AudioClip clip, bool loop, float volume = 1f) {
        if (!bgm.enabled) {
            return;
        }
        bgm.Stop();
        bgm.clip   = clip;
        bgm.loop   = loop;
        bgm.volume = volume;
        // Starting new music cancels any fade-out still in progress.
        isFadeout = false;
        bgm.Play();
    }

    // 指定のクリップがBGMに設定されているかを確認する
    public bool IsPlayingSameAudioClip(AudioClip clip) {
        return bgm.isPlaying && clip == bgm.clip;
    }

    // スライダーによる変化に影響しないような比率で音量を設定する
    public void SetVolumeRate(float rate) {
        // Scales the current volume, so calls compound: two calls with 0.5 leave a quarter.
        bgm.volume = bgm.volume * rate;
    }

    void Update() {
        if (isFadeout) {
            if (bgm.volume > 0) {
                // Drops 0.5 per second, so a full-volume track fades out in about two seconds,
                // then stops and the flag clears.
                bgm.volume -= Time.deltaTime * 0.5f;
            } else {
                bgm.Stop();
                isFadeout = false;
            }
        }
    }

    public void StopBgmWithFadeout() {
        isFadeout = true;
    }

    public void StopBgm() {
        bgm.Stop();
    }

    public void PauseBgm() {
        bgm.Pause();
    }

    public void ResumeBgm() {
        bgm.Play();
    }

    public void SetBgmEnabled(bool enabled) {
        bgm.enabled = enabled;
    }

    public void SetSeEnabled(bool enabled) {
        se.enabled = enabled;
    }
}
