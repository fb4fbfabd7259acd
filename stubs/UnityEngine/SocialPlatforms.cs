// Stand-in for the Unity engine's UnityEngine.SocialPlatforms: the achievement type LAGameCenterManager lists
// (the game only declares a list of them).
namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
	}
}
