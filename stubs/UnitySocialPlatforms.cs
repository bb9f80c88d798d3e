// Stand-in for UnityEngine.SocialPlatforms: the user profile that Play Games leaderboard loads return.
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
    }
}
