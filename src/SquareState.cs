/*
 * States a square can be in; Idle shares Still's value.
 */
using UnityEngine;

public enum SquareState {Still, Dropping, Floating, Pushed, Clearing, Idle = Still};
