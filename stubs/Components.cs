// Stand-in for the Unity engine, written for this project: camera, audio, particles, animator,
// renderers and 2D physics (velocity and box overlap only). They keep state only: nothing is
// drawn or heard.
using System;

namespace UnityEngine;

// Orthographic: Screen.height covers 2 * orthographicSize world units.
public class Camera : Behaviour
{
    public float orthographicSize = 5f;
    public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

    // The first active, enabled camera in the scene.
    public static Camera main
    {
        get
        {
            foreach (var go in Host.objects)
                if (Host.IsLive(go) && go.GetComponent<Camera>() is Camera cam && cam.enabled) return cam;
            return null;
        }
    }

    public Vector3 ScreenToWorldPoint(Vector3 p)
    {
        Vector3 c = transform.position;
        float k = orthographicSize / (Screen.height / 2f);
        return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 p) => ToScreen(transform.position, orthographicSize, p);

    internal static Vector3 ToScreen(Vector3 c, float size, Vector3 p)
    {
        float k = size / (Screen.height / 2f);
        return new Vector3((p.x - c.x) / k + Screen.width / 2f, (p.y - c.y) / k + Screen.height / 2f, p.z - c.z);
    }
}

public class AudioListener : Behaviour { }

public class AudioClip : Object
{
    public AudioClip(string name, float length) { this.name = name; this.length = length; }
    public float length { get; }
}

public static class AudioSettings
{
    // The game clock, in seconds.
    public static double dspTime => Host.now;
}

// Playing from Play (or the scheduled time) until Stop, or the clip's end unless looping.
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1f;
    public bool loop;
    bool playing;
    double startAt;

    public bool isPlaying => playing && (clip == null || loop || Host.now < startAt + clip.length);
    public void Play() => PlayScheduled(Host.now);
    public void PlayDelayed(float delay) => PlayScheduled(Host.now + delay);
    public void PlayScheduled(double time) { playing = true; startAt = Math.Max(time, Host.now); }
    public void Stop() => playing = false;
}

public class ParticleSystem : Component
{
    public Color startColor = Color.white;
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

// Has no states, so GetCurrentAnimatorStateInfo(0).IsName(..) is always false.
public class Animator : Behaviour
{
    public void SetTrigger(string name) { }
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
}

public struct AnimatorStateInfo
{
    public bool IsName(string name) => false;
}

public class Renderer : Component
{
    public bool enabled = true;
}

public class SpriteRenderer : Renderer { }

// Moves its object by velocity at each fixed step; no gravity, no collisions.
public class Rigidbody2D : Component
{
    public Vector2 velocity;
}

public class Collider2D : Behaviour
{
    public Vector2 offset;
    public virtual bool OverlapPoint(Vector2 point) => false;
}

// A box of size around the object's world position plus offset, scaled by lossyScale.
public class BoxCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1f, 1f);

    public override bool OverlapPoint(Vector2 point)
    {
        Vector3 s = transform.lossyScale, p = transform.position;
        return enabled && Host.IsLive(gameObject)
            && Math.Abs(point.x - p.x - offset.x * s.x) <= Math.Abs(size.x * s.x) / 2f
            && Math.Abs(point.y - p.y - offset.y * s.y) <= Math.Abs(size.y * s.y) / 2f;
    }
}
