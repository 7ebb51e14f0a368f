// Stand-in for the MediaPlayerCtrl video player plug-in (not available here): a timed "playback" of Length seconds.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_ERROR
    {
        MEDIA_ERROR_IO,
        MEDIA_ERROR_NOT_FOUND
    }

    public delegate void VideoEnd();

    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    public string m_strFileName;
    public float Length = 3f;

    public event VideoEnd OnEnd;
    public event VideoError OnVideoError;

    private bool _isPlaying;
    private float _position;

    private void Start()
    {
        Debug.Log("[MediaPlayer] play " + m_strFileName);
        _isPlaying = true;
    }

    // Video runs in real time, not affected by Time.timeScale.
    private void Update()
    {
        if (!_isPlaying)
        {
            return;
        }

        if (string.IsNullOrEmpty(m_strFileName))
        {
            _isPlaying = false;
            OnVideoError?.Invoke(MEDIAPLAYER_ERROR.MEDIA_ERROR_NOT_FOUND, MEDIAPLAYER_ERROR.MEDIA_ERROR_IO);
            return;
        }

        _position += Time.unscaledDeltaTime;
        if (_position >= Length)
        {
            _isPlaying = false;
            OnEnd?.Invoke();
        }
    }
}
