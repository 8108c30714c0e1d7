using System.Runtime.InteropServices;

public static class HapticFeedback
{
#if UNITY_IOS
    [DllImport("__Internal")]
    private static extern void _HapticSelection();

    [DllImport("__Internal")]
    private static extern void _HapticImpact(int style);

    [DllImport("__Internal")]
    private static extern void _HapticNotification(int type);

    [DllImport("__Internal")]
    private static extern bool _HapticIsSupport();
#else
    private static void _HapticSelection() { }

    private static void _HapticImpact(int style) { }

    private static void _HapticNotification(int type) { }

    private static bool _HapticIsSupport() => false;
#endif


    public enum NotificationFeedback
    {
        Success,
        Warning,
        Error,
    }

    public enum ImpactFeedback
    {
        Light,
        Midium,
        Heavy,
    }

    public static void PlayNotification(NotificationFeedback notification)
    {
        if (_HapticIsSupport())
        {
            _HapticNotification((int)notification);
        }
    }

    public static void PlayHapticVibration(ImpactFeedback impact)
    {
        if (_HapticIsSupport())
        {
            _HapticImpact((int)impact);
        }
    }

    public static void PlaySelection()
    {
        if (_HapticIsSupport())
        {
            _HapticSelection();
        }
    }
}
