using System;
using Garroza.Tiptoi.Common;
using UnityEngine;
using Garroza.Tiptoi.API;

namespace Garroza.Tiptoi.BusinessLayer
{
	/// <summary>
	/// Represents a Pen registration.
	/// </summary>
	[Serializable]
	public class PenRegistration : JsonSerializable<PenRegistration>
	{
		/// <summary>
		/// Field names are the JSON keys written through JsonSerializable, so renaming them changes
		/// stored data.
		/// </summary>
		[SerializeField] private string _serialNumber;
		[SerializeField] private string _userId;
		[SerializeField] private string _displayName;

		/// <summary>
		/// Creates a PenRegistration from a <see cref="PenRegistrationSkeleton"/> received from the API.
		/// </summary>
		/// <param name="skeleton">Skeleton to create from.</param>
		/// <returns>The PenRegistration, containing the skeleton data.</returns>
		public static PenRegistration FromSkeleton(PenRegistrationSkeleton skeleton)
		{
			// Copies the skeleton fields one to one without checks, so nulls from the API are kept
			// as they are.
			return new PenRegistration
			{
				_userId = skeleton.userId,
				_displayName = skeleton.displayName,
				_serialNumber = skeleton.serialNumber
			};
		}

		public string SerialNumber
		{
			get { return _serialNumber; }
			set { _serialNumber = value; }
		}

		public string UserId
		{
			get { return _userId; }
			set { _userId = value; }
		}

		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}
	}
}
