using UnityEngine;

/// <summary>
/// An effect prefab's root. It is added where the effect shows, plays its animation, if it has
/// one, and removes itself after lifeTime seconds.
/// </summary>
public class ItemEffect : MonoBehaviour {
	public float lifeTime = 1f;

	public void Play(){
		Animation effectAnimation = GetComponent<Animation>();
		if (effectAnimation != null && effectAnimation.clip != null) {
			effectAnimation.Play();
		}
		Destroy(gameObject, lifeTime);
	}

	/// <summary>
	/// The effect is stretched to size, counted in cells: (2, 3) covers two cells one way and
	/// three the other.
	/// </summary>
	public void Play(Vector2 size){
		transform.localScale = new Vector3(size.x, size.y, 1f);
		Play();
	}
}
