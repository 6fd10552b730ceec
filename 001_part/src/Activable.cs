using UnityEngine;

/// <summary>
/// Basic class to reference to activated.
/// </summary>
public class Activable : MonoBehaviour {
	/// <summary>
	/// Subclasses override this. The base does nothing, so calling it on a plain Activable has no
	/// effect.
	/// </summary>
	public virtual void Activate () {

	}	
}
