using UnityEngine;

/// <summary>
/// A sprite of a CompositionSequence. Its own Animator, when it has one, gives the span of the
/// sequence in which it is shown; the sequence steps its frames over that span.
/// </summary>
public class CompositionElement : Sprite {
}
