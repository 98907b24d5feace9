/*
 * Holds an English and a Russian clip, and returns the Russian one only when the account language
 * is Russian, otherwise the English one.
 */
using UnityEngine;

[System.Serializable]
public class AudioClipLocalized : System.Object {
    public AudioClip eng;
    public AudioClip rus;

    public AudioClip audioClip { get {
            if (ACCOUNT.language == Language.Russian) {
                return rus;
            } else {
                return eng;
            }
        }
    }
}
