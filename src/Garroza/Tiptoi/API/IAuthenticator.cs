/*
 * Obtains OAuth tokens through callbacks: a client token, a user token from mail and password, or
 * a new user token from a refresh token.
 */
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    public interface IAuthenticator
    {
        void AuthorizeClient(OnComplete<ClientToken> onComplete, OnError onError, OnProgress onProgress = null);

        void AuthorizeUser(string userMail, string password, OnComplete<UserToken> onComplete, OnError onError, OnProgress onProgress = null);

        void RefreshUserToken(string refreshToken, OnComplete<UserToken> onComplete, OnError onError, OnProgress onProgress = null);
    }
}
