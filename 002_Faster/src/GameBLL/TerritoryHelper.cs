/*
 * Carries one UserInfo reference through its User property, which is read and written with no
 * checks.
 */
namespace Faster.GameBLL
{
    #region Using Directives

    using System.Security.Cryptography;
    using Faster.Entity;

    #endregion

    public class TerritoryHelper
    {
        private UserInfo _user;
        public UserInfo User
        {
            get { return _user; }
            set { _user = value; }
        }
    }
}
