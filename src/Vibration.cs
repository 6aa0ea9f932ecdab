/*
 * Static entry points for three vibration strengths, taking no arguments.
 */
using UnityEngine;

public static class Vibration {
    public static void WeakVibration() {
    }

    public static void MiddleVibration() {
    }

    public static void StrongVibration() {
    }
}
