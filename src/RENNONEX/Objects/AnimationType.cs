/*
 * Chooses whether an animation runs once or loops; RunOnce is zero.
 */
namespace RENNONEX.Objects
{
	public enum AnimationType
	{
		RunOnce,
		Loop
	}
}
