/*
 * Holds the StreamingAssets-relative paths that AudioManager streams into its clip lists, index
 * for index.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioMapper : MonoBehaviour {
    public AudioManager     m_audioManager;
    public List<string>     m_sfxPathList;
    public List<string>     m_bgmPathList;
    public List<string>     m_loopPathList;

    public static string GetStreamingAssetPath(string path) {
        // The path is appended directly with no separator, so it must begin with its own.
        return "file:///" + Application.streamingAssetsPath + path;
    }
}
