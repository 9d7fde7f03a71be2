// Stand-in for FingerGestures' DragGesture and ContinuousGesturePhase: the phase and the screen positions of a swipe.
using UnityEngine;

public enum ContinuousGesturePhase {
	Started,
	Updated
}

public class DragGesture {
	public ContinuousGesturePhase Phase;
	public Vector2 Position;
	public Vector2 StartPosition;
}
