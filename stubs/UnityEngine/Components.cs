// Stand-in for Unity's built-in components and textures (Camera, AudioSource, Collider2D, Texture2D...):
// the engine is not on this machine; nothing is rendered or heard.
namespace UnityEngine;

public sealed class Camera : Behaviour
{
    public float orthographicSize { get; set; } = 5f;
    public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

    public static Camera main
    {
        get
        {
            foreach (Camera camera in FindObjectsOfType<Camera>())
                if (camera.enabled && camera.CompareTag("MainCamera"))
                    return camera;
            return null;
        }
    }
}

public sealed class AudioSource : Behaviour
{
    public bool loop { get; set; }
    public float volume { get; set; } = 1f;
    public float pitch { get; set; } = 1f;
    public bool isPlaying { get; private set; }

    /// <summary>
    /// isPlaying stays true until Stop, unlike Unity, where a non-looping clip's end clears it.
    /// </summary>
    public void Play() => isPlaying = true;

    public void PlayDelayed(float delay) => isPlaying = true;

    public void Stop() => isPlaying = false;
}

public class Collider2D : Behaviour
{
}

public sealed class BoxCollider2D : Collider2D
{
}

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public sealed class Texture2D : Texture
{
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
    {
        this.width = width;
        this.height = height;
    }

    /// <summary>
    /// Copies nothing here; Unity reads pixels from the active render target.
    /// </summary>
    public void ReadPixels(Rect source, int destX, int destY)
    {
    }

    public void Apply()
    {
    }
}

public sealed class RenderTexture : Texture
{
    public RenderTexture(int width, int height, int depth)
    {
        this.width = width;
        this.height = height;
    }
}
