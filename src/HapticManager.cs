/*
 * Routes haptic requests through one static entry point. Awake registers this component as the
 * instance, and the latest Awake wins. Play forwards a Type to the matching HapticFeedback call,
 * which does nothing unless its support check passes, so off iOS every request does nothing.
 */
using UnityEngine;

public class HapticManager : MonoBehaviour
{
    public enum Type
    {
        Select,
        Light,
        Midium,
        Heavy,
        Success,
        Warning,
        Error,
    }

    static HapticManager _instance;

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// An instance must have run Awake first; otherwise _instance is null and this call throws.
    /// </summary>
    public static void Play(Type type)
    {
        _instance.PlayImmediately(type);
    }

    void PlayImmediately(Type type)
    {
        switch (type)
        {
            case Type.Select:
                HapticFeedback.PlaySelection();
                break;

            case Type.Light:
                HapticFeedback.PlayHapticVibration(HapticFeedback.ImpactFeedback.Light);
                break;

            case Type.Midium:
                HapticFeedback.PlayHapticVibration(HapticFeedback.ImpactFeedback.Midium);
                break;

            case Type.Heavy:
                HapticFeedback.PlayHapticVibration(HapticFeedback.ImpactFeedback.Heavy);
                break;

            case Type.Success:
                HapticFeedback.PlayNotification(HapticFeedback.NotificationFeedback.Success);
                break;

            case Type.Error:
                HapticFeedback.PlayNotification(HapticFeedback.NotificationFeedback.Error);
                break;

            case Type.Warning:
                HapticFeedback.PlayNotification(HapticFeedback.NotificationFeedback.Warning);
                break;
        }
    }
}
