using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{
	/// <summary>
	/// The User, represented by his/her Garroza Account.
	/// </summary>
	[Serializable]
	public class User : JsonSerializable<User>
	{
		[SerializeField] private string _id;
		[SerializeField] private string _gender;
		[SerializeField] private string _lastname;
		[SerializeField] private string _name;
		[SerializeField] private string _username;
		[SerializeField] private string _mail;
		[SerializeField] private List<PenRegistration> _pens;

		public string Id
		{
			get
			{
				return _id;
			}
		}
		public string Gender
		{
			get
			{
				return _gender;
			}
		}
		public string Lastname
		{
			get
			{
				return _lastname;
			}
		}
		public string Name
		{
			get
			{
				return _name;
			}
		}
		public string Username
		{
			get
			{
				return _username;
			}
		}
		public string Mail
		{
			get
			{
				return _mail;
			}
		}
		public List<PenRegistration> Pens
		{
			get
			{
				return _pens;
			}
		}

		/// <summary>
		/// The User's access token, if the User is logged in via Account.
		/// Be careful, as Tokens are only valid for a certain time period.
		/// </summary>
		public string AccessToken
		{
			get
			{
				// Reads the token shared through ApiAccessor, not one stored on this User, so a
				// logged-out state throws on read.
				if (!ApiAccessor.Instance.UserToken.IsPresent)
				{
					throw new InvalidOperationException("No user access token present.");
				}

				return ApiAccessor.Instance.UserToken.Get().AccessToken;
			}
		}

		/// <summary>
		/// Creates a User from a <see cref="UserSkeleton"/> received from the API.
		/// </summary>
		/// <param name="skeleton">Skeleton to create from.</param>
		/// <returns>The User, containing the skeleton data.</returns>
		public static User FromSkeleton(UserSkeleton skeleton)
		{
			return new User
			{
				_id = skeleton.id,
				_mail = skeleton.mail,
				_name = skeleton.name,
				_pens = skeleton.pens.Select(penRegistrationSkeleton =>
					PenRegistration.FromSkeleton(penRegistrationSkeleton)).ToList(),
				_gender = skeleton.gender,
				_lastname = skeleton.lastname,
				_username = skeleton.username
			};
		}

		/// <summary>
		/// Loads all <see cref="AudioContentLicense"/>s that are legally bound to this User.
		/// </summary>
		/// <param name="onComplete">Callback for successful executuion. Containing the licences.</param>
		/// <param name="onError">Callback for errors.</param>
		/// <param name="onProgress">Callback for progress.</param>
		/// <returns>Coroutine that executes the loading process.</returns>
		public IEnumerator LoadLicenses(OnComplete<List<AudioContentLicense>> onComplete,
			OnError onError, OnProgress onProgress = null)
		{
			var result = Optional<List<AudioContentLicense>>.Empty();

			ApiAccessor.Instance.GetAudioContentLicenses(_id,
				skeletons =>
				{
					var licenses = new List<AudioContentLicense>();
					foreach (var skeleton in skeletons)
					{
						var license = AudioContentLicense.FromSkeleton(skeleton);
						// Licenses that FromSkeleton cannot build are skipped silently.
						if (license.IsPresent)
						{
							licenses.Add(license.Get());
						}
					}
					result = Optional<List<AudioContentLicense>>.Of(licenses);
				}, onError, onProgress);

			// The Optional becomes present only on success; after an error this coroutine keeps
			// yielding and never finishes.
			while (!result.IsPresent)
			{
				yield return null;
			}

			if (onComplete != null)
			{
				onComplete(result.Get());
			}
		}

		/// <summary>
		/// Registers the User for the Newsletter.
		/// </summary>
		/// <param name="onComplete">Callback for successful executuion.</param>
		/// <param name="onError">Callback for errors.</param>
		/// <param name="onProgress">Callback for progress.</param>
		/// <returns>Coroutine that executes the registering for the newsletter.</returns>
		public IEnumerator RegisterForNewsletter(OnComplete<object> onComplete,
			OnError onError, OnProgress onProgress = null)
		{
			var finshed = false;
			// The locale is taken from the current app language at call time.
			ApiAccessor.Instance.RegisterForNewsletter(_id, Extensions.ToLocaleString(ManagerService.Instance.Language),
				complete => { finshed = true; }, onError,
				onProgress);
			// An error never sets the flag, so the coroutine keeps waiting after onError runs.
			while (!finshed)
			{
				yield return null;
			}

			if (onComplete != null)
			{
				onComplete(new object());
			}
		}

		/// <summary>
		/// Unregisters the User from the Newsletter.
		/// </summary>
		/// <param name="onComplete">Callback for successful executuion.</param>
		/// <param name="onError">Callback for errors.</param>
		/// <param name="onProgress">Callback for progress.</param>
		/// <returns>Coroutine that executes the unregistering from the newsletter.</returns>
		public IEnumerator UnregisterFromNewsletter(OnComplete<object> onComplete,
			OnError onError, OnProgress onProgress = null)
		{
			var finshed = false;
			// Same wait pattern as registration: a failure leaves this loop yielding forever.
			ApiAccessor.Instance.UnregisterFromNewsletter(_id, Extensions.ToLocaleString(ManagerService.Instance.Language),
				complete => { finshed = true; }, onError,
				onProgress);
			while (!finshed)
			{
				yield return null;
			}

			if (onComplete != null)
			{
				onComplete(new object());
			}
		}
	}
}
