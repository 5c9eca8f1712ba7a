/*
 * Holds the data for a cloud-based user registration: gender, names, mail and a newsletter opt-in,
 * each kept in a private serialized field and read or written directly through its property, with
 * no checks.
 */
using System;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{

	/// <summary>
	/// Transfer object for cloud-based user registration.
	/// </summary>
	[Serializable]
	public class UserRegistration : JsonSerializable<UserRegistration>
	{
		/// <summary>
		/// These fields are private by default, so [SerializeField] is what lets Unity serialize
		/// them.
		/// </summary>
		[SerializeField] string gender;
		[SerializeField] string lastname;
		[SerializeField] string name;
		[SerializeField] string mail;
		/// <summary>
		/// Stays false unless set.
		/// </summary>
		[SerializeField] bool registerForNewsletter;


		public string Gender
		{
			get { return gender; }
			set { gender = value; }
		}

		public string Lastname
		{
			get { return lastname; }
			set { lastname = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Mail
		{
			get { return mail; }
			set { mail = value; }
		}

		public bool RegisterForNewsletter
		{
			get { return registerForNewsletter; }
			set { registerForNewsletter = value; }
		}
	}
}
