/*
 * A service that returns the user's ID and IDFA as strings.
 */
namespace BrataRen.Framework.Services.UserService
{
    public interface IUserService
    {
        string GetUserID();

        string GetIDFA();
    }
}
