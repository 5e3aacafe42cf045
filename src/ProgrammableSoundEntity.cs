/*
 * Creates one AudioSource in Awake as the default sound; SetClip swaps its clip and Play starts
 * it, while Pause and Stop act on every source index in soundIndexList.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgrammableSoundEntity  :  BaseSoundEntity {
    AudioClip audioClip;

    //外部からデフォルト音源を変更する
    // このメソッドを外部から呼ぶ時、合成音源再生中であると、エラーが出るかもしれない
    public void SetClip(AudioClip clip) {
        // Awake must run first, because it creates the list and its only source.
        soundSourceList[0].clip = clip;
    }

    protected void Awake() {
        soundSourceList = new List<AudioSource>();
        AudioSource source = gameObject.AddComponent<AudioSource>();
        soundSourceList.Add(source);
        soundIndex = 0;
    }


    public override void Play(bool notPlayingOver = true) {
        // Passing false restarts the clip even while it is still playing.
        if (IsPlaying() && notPlayingOver) return; //直前のSEをまだ再生中ならもう一回鳴らさない
        soundSourceList[0].Play();
    }

    public override void Pause() {
        if (IsPlaying()) {
            foreach (int i in soundIndexList) {
                soundSourceList[i].Pause();
            }
        }
    }

    public override void Stop() {
        if (IsPlaying()) {
            foreach (int i in soundIndexList) {
                soundSourceList[i].Stop();
            }
        }
    }
}
