/// <summary>
/// Contract for objects that take a damage amount when hit.
/// </summary>
public interface HitableObject {
	void GetHit (float damage);
}
