// Replacement for the Vibration plugin (the device's vibrator): prints the duration.
public static class Vibration
{
    public static void Vibrate(long milliseconds) { System.Console.WriteLine("[vibrate] " + milliseconds + " ms"); }
}
