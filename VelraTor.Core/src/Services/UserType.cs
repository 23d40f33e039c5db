/*
 * Account kinds; User.StoreType and User.UserType hold the matching strings "store" and "user".
 */
namespace VelraTor.Core.Services
{
    public enum UserType
    {        
        Store,
        User
    }
}
