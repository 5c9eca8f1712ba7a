/*
 * Obtains OAuth 2 tokens by posting form-encoded grant requests to one token endpoint,
 * authenticating the app with HTTP Basic client credentials. The constructor builds the endpoint
 * URL and the shared header set once, and every request reuses them. Each method fills a WWWForm
 * with its grant fields, sends it through the Communicator singleton and parses the JSON reply
 * into a ClientToken or UserToken. Failures and progress go straight to the caller's callbacks.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;
using TiptoiLib.Common;
using UnityEngine;

namespace Garroza.Tiptoi.API
{
	public class OAuthAuthenticator : IAuthenticator
	{
		private const string _basicTokenPrefix = "Basic ";
		private const string _tokenPath = "oauth/token";
		readonly string _authUrl;
		readonly string _basicAuthorization;
		readonly Dictionary<string, string> _basicAuthHeaders;

		public OAuthAuthenticator( string authBaseUrl, string clientId, string clientSecret )
		{
			_authUrl = authBaseUrl;
			_authUrl += authBaseUrl.EndsWith( "/", StringComparison.InvariantCultureIgnoreCase ) ? _tokenPath : "/" + _tokenPath;
			// Follows the HTTP Basic scheme: "clientId:clientSecret" is encoded as UTF-8, then
			// Base64, then prefixed with "Basic ".
			_basicAuthorization = string.Format( "{0}{1}", _basicTokenPrefix, Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( clientId + ":" + clientSecret ) ) );
			// These headers are shared by all three grant requests, so the credentials are encoded
			// only once per instance.
			_basicAuthHeaders = new Dictionary<string, string>() {
				{ "Content-Type", "application/x-www-form-urlencoded" },
				{ "Authorization", _basicAuthorization }
			};
			UnityEngine.Debug.Log($"Initialized OAuthAuthenticator with authUrl={_authUrl}");
		}

		public void AuthorizeClient( OnComplete<ClientToken> onComplete, OnError onError, OnProgress onProgress = null )
		{
			UnityEngine.Debug.Log("AuthorizeClient called");
			var postData = new WWWForm();
			postData.AddField( "grant_type", "client_credentials" );
			UnitySingleton<Communicator>.Instance.Post( _authUrl, postData, _basicAuthHeaders, response => {
				// Because of the ?. operator, the response is parsed only when a completion
				// callback is supplied.
				onComplete?.Invoke( JsonSerializableFactory<ClientToken>.FromJson( response ) );
			}, onError, onProgress );
		}

		public void AuthorizeUser( string userMail, string password, OnComplete<UserToken> onComplete, OnError onError, OnProgress onProgress = null )
		{
			UnityEngine.Debug.Log($"AuthorizeUser called with userMail={userMail}");
			var postData = new WWWForm();
			postData.AddField( "grant_type", "password" );
			postData.AddField( "username", userMail );
			postData.AddField( "password", password );
			UnitySingleton<Communicator>.Instance.Post( _authUrl, postData, _basicAuthHeaders, response => {
				onComplete?.Invoke( JsonSerializableFactory<UserToken>.FromJson( response ) );
			}, onError, onProgress );
		}

		public void RefreshUserToken( string refreshToken, OnComplete<UserToken> onComplete, OnError onError, OnProgress onProgress = null )
		{
			UnityEngine.Debug.Log("RefreshUserToken called");
			var postData = new WWWForm();
			postData.AddField( "grant_type", "refresh_token" );
			// Uses the refresh token from an earlier UserToken reply; a successful response yields
			// a new UserToken.
			postData.AddField( "refresh_token", refreshToken );
			UnitySingleton<Communicator>.Instance.Post( _authUrl, postData, _basicAuthHeaders, response => {
				onComplete?.Invoke( JsonSerializableFactory<UserToken>.FromJson( response ) );
			}, onError, onProgress );
		}
	}
}
