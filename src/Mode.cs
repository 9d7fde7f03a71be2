using UnityEngine;

/// <summary>
/// GameInPlay is the first member, so it is the default value.
/// </summary>
public enum Mode{
  GameInPlay, //the one and only game mode for now, just included here as a flag in code for clarity
  GameOver,
  GetReadyScreen
}
